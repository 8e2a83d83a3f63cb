/*
 * Base for components that display one Resource; subclasses attach and detach it through
 * SetResource and ClearResource. Every assignment to the resource property fires onResourceChange,
 * even for null or the same value, so other components can rebind.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace BeastBreaker.Resources
{
    public abstract class ResourceView : MonoBehaviour
    {
        public Action onResourceChange;

        private Resource _resource;
        public Resource resource
        {
            get
            {
                return _resource;
            }
            protected set
            {
                _resource = value;
                onResourceChange?.Invoke();
            }
        }

        public abstract void SetResource(Resource resource);

        public abstract void ClearResource();

        public virtual void Flash() { }

        public virtual void DisplayUnknown()
        {
            Debug.LogWarning("DisplayUnknown() is unimplemented.");
        }
    }
}
