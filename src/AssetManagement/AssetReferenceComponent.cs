using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace BeastBreaker.AssetManagement
{
    /// <summary>
    /// A typed reference on an AssetReference to a GameObject that instantiates a new Component of type T after instantiating the prefab,
    /// or simply loads and provides the Component script of type T otherwise.
    /// </summary>
    public class AssetReferenceComponent<T> : AssetReference
    {
        public AssetReferenceComponent(string guid) : base(guid)
        {
        }

        /// <summary>
        /// Instantiates an instance of the prefab and returns an AsyncOperationHandle for its Component of type T once the instance has spawned.
        /// </summary>
        /// <param name="position">Spawn position.</param>
        /// <param name="rotation">Spawn rotation.</param>
        /// <param name="parent">Spawn parent.</param>
        /// <returns>Spawned instance.</returns>
        public AsyncOperationHandle<T> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            // Chains the plain GameObject instantiation so the handle completes with the component
            // instead.
            return Addressables.ResourceManager.CreateChainOperation(base.InstantiateAsync(position, rotation, parent), GameObjectReady);
        }

        public AsyncOperationHandle<T> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.ResourceManager.CreateChainOperation(base.InstantiateAsync(parent, instantiateInWorldSpace), GameObjectReady);
        }

        /// <summary>
        /// Load the Component script from the referenced GameObject prefab.
        /// </summary>
        public new AsyncOperationHandle<T> LoadAssetAsync()
        {
            return Addressables.ResourceManager.CreateChainOperation<T, GameObject>(LoadAssetAsync<GameObject>(), GameObjectReady);
        }

        /// <summary>
        /// Result is default, not an error, when the GameObject lacks a T.
        /// </summary>
        private AsyncOperationHandle<T> GameObjectReady(AsyncOperationHandle<GameObject> arg)
        {
            var comp = arg.Result.GetComponent<T>();
            // Wrapped as a completed operation because the chain expects a handle, not a value.
            return Addressables.ResourceManager.CreateCompletedOperation(comp, string.Empty);
        }

        public override bool ValidateAsset(Object obj)
        {
            var go = obj as GameObject;
            // Only GameObjects carrying a T may be assigned in the editor.
            return go != null && go.GetComponent<T>() != null;
        }

        public override bool ValidateAsset(string path)
        {
            // Validation by path always fails, so only loaded objects can be checked.
            return false;
        }

        /// <summary>
        /// Release the instance and operation.
        /// </summary>
        /// <param name="op">Addressables AsyncOperationHandle</param>
        public void ReleaseInstance(AsyncOperationHandle<T> op)
        {
            // Releases the spawned GameObject, not just the component, then the handle itself.
            var c = op.Result as Component;
            if (c != null)
                Addressables.ReleaseInstance(c.gameObject);
            Addressables.Release(op);
        }
    }
}
