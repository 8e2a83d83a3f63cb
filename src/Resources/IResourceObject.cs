/*
 * Self-referencing generic contract with callbacks for addition to and removal from a
 * ResourceCollection of the same type.
 */
using UnityEngine;

namespace BeastBreaker.Resources {
    public interface IResourceObject<T> where T: IResourceObject<T> {
        void OnAddedToCollection( ResourceCollection<T> resource );
        void OnRemovedFromCollection( ResourceCollection<T> resource );
    }
}
