// Stand-in for the Addressables package: content is registered in memory under its guid by the host,
// standing for built content, so every load and instantiation completes at once.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public class AssetReference
    {
        readonly string guid;

        public AssetReference(string guid)
        {
            this.guid = guid;
        }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null)
            => Addressables.Track(LoadAssetAsync<GameObject>(), prefab => Object.Instantiate(prefab, position, rotation, parent));

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
            => Addressables.Track(LoadAssetAsync<GameObject>(), prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace));

        /// <summary>
        /// Fails when nothing of that type is registered under the guid.
        /// </summary>
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            Addressables.assets.TryGetValue(guid, out var asset);
            return asset is TObject loaded
                ? Addressables.ResourceManager.CreateCompletedOperation(loaded, string.Empty)
                : Addressables.ResourceManager.CreateCompletedOperation<TObject>(default, $"No {typeof(TObject).Name} under key {guid}");
        }

        public virtual bool ValidateAsset(Object obj) => true;

        public virtual bool ValidateAsset(string path) => true;
    }

    public static class Addressables
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        /// <summary>
        /// Host: registers an asset under its guid, standing for built content.
        /// </summary>
        public static void RegisterAsset(string guid, Object asset) => assets[guid] = asset;

        internal static AsyncOperationHandle<GameObject> Track(AsyncOperationHandle<GameObject> prefab, Func<GameObject, GameObject> instantiate)
            => ResourceManager.CreateChainOperation(prefab, loaded =>
            {
                var instance = instantiate(loaded.Result);
                instances.Add(instance);
                return ResourceManager.CreateCompletedOperation(instance, string.Empty);
            });

        /// <summary>
        /// Destroys an instance made through Addressables; false for any other object.
        /// </summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (!instances.Remove(instance))
                return false;
            Object.Destroy(instance);
            return true;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.operation.valid = false;
    }
}

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        /// <summary>
        /// The callback gets the dependency once it succeeded; a failed dependency fails the chain.
        /// </summary>
        public AsyncOperationHandle<TObject> CreateChainOperation<TObject, TObjectDependency>(AsyncOperationHandle<TObjectDependency> dependentOp, Func<AsyncOperationHandle<TObjectDependency>, AsyncOperationHandle<TObject>> callback)
            => dependentOp.Status == AsyncOperationStatus.Succeeded
                ? callback(dependentOp)
                : CreateCompletedOperation<TObject>(default, dependentOp.operation.error);

        /// <summary>
        /// Succeeded with an empty error message, else failed.
        /// </summary>
        public AsyncOperationHandle<TObject> CreateCompletedOperation<TObject>(TObject result, string errorMsg)
            => new AsyncOperationHandle<TObject>(new Operation<TObject> { result = result, error = errorMsg, valid = true });
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal class Operation<TObject>
    {
        internal TObject result;
        internal string error;
        internal bool valid;
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Operation<TObject> operation;

        internal AsyncOperationHandle(Operation<TObject> operation)
        {
            this.operation = operation;
        }

        public TObject Result => operation.result;
        public bool IsDone => operation != null;
        public AsyncOperationStatus Status => operation == null ? AsyncOperationStatus.None : string.IsNullOrEmpty(operation.error) ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public bool IsValid() => operation != null && operation.valid;
    }
}
