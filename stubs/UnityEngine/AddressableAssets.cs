// Stand-in for Unity's Addressables: assets load by address from the folder assets/ (text files, ScriptableObjects from JSON) or from what the host registered; scenes load through SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID;

        public AssetReference() { }

        public AssetReference(string guid) => m_AssetGUID = guid;

        public virtual object RuntimeKey => m_AssetGUID;

        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }

    public static class Addressables
    {
        private static readonly Dictionary<string, object> registered = new Dictionary<string, object>();

        public static string AssetsPath { get; set; } = FindAssets();

        public static void Register(string address, object asset) => registered[address] = asset;

        private static string FindAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "assets")))
                    return Path.Combine(dir.FullName, "assets");
            return "assets";
        }

        private static string Key(object key) => key is AssetReference reference ? (string)reference.RuntimeKey : key?.ToString();

        /// <summary>
        /// Loads at once, so the handle is done on return, where Addressables loads in the
        /// background; a missing address gives a Failed handle with a null result, where
        /// Addressables fails with an InvalidKeyException.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var address = Key(key);
            return new AsyncOperationHandle<TObject>(address != null ? (TObject)Load(address, typeof(TObject)) : default);
        }

        /// <summary>
        /// Only TextAsset and ScriptableObject types are read from files; any other type,
        /// GameObject included, gives null unless its address was registered.
        /// </summary>
        private static object Load(string address, Type type)
        {
            if (registered.TryGetValue(address, out var asset))
                return asset;
            var path = Path.Combine(AssetsPath, address);
            if (!File.Exists(path))
            {
                var dir = Path.GetDirectoryName(path);
                var matches = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
                if (matches.Length == 0)
                    return null;
                path = matches[0];
            }
            if (type == typeof(TextAsset))
                return new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(path) };
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var scriptable = (Object)Activator.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), scriptable);
                scriptable.name = Path.GetFileNameWithoutExtension(path);
                return scriptable;
            }
            return null;
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key)
        {
            var prefab = LoadAssetAsync<GameObject>(key).Result;
            return new AsyncOperationHandle<GameObject>(prefab != null ? Object.Instantiate(prefab) : null);
        }

        /// <summary>
        /// Does nothing here, where Addressables lowers the handle's reference count and frees the
        /// asset at zero.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var scene = new SceneInstance(Key(key));
            var handle = new AsyncOperationHandle<SceneInstance>(scene, false);
            if (activateOnLoad)
                scene.ActivateAsync().completed += _ => handle.Complete(scene);
            else
                handle.Complete(scene);
            return handle;
        }

        /// <summary>
        /// Unloads nothing and only wraps the scene again, where Addressables unloads the scene.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
            => new AsyncOperationHandle<SceneInstance>(handle.Result);

        public static AsyncOperationHandle<SceneInstance> UnloadScene(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
            => UnloadSceneAsync(handle, autoReleaseHandle);
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        private readonly string sceneName;

        public SceneInstance(string sceneName) => this.sceneName = sceneName;

        public Scene Scene => new Scene(sceneName);

        public AsyncOperation ActivateAsync() => SceneManager.LoadSceneAsync(sceneName);
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal class Operation<TObject>
    {
        internal Action<AsyncOperationHandle<TObject>> completed;
        internal TObject result;
        internal AsyncOperationStatus status;
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly Operation<TObject> operation;

        public TObject Result => operation != null ? operation.result : default;
        public AsyncOperationStatus Status => operation?.status ?? AsyncOperationStatus.None;
        public bool IsDone => Status != AsyncOperationStatus.None;

        internal AsyncOperationHandle(TObject result, bool done = true)
        {
            operation = new Operation<TObject>();
            if (done)
                Complete(result);
        }

        internal void Complete(TObject result)
        {
            operation.result = result;
            operation.status = result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            operation.completed?.Invoke(this);
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                operation.completed += value;
                if (IsDone)
                    value(this);
            }
            remove => operation.completed -= value;
        }

        public bool IsValid() => operation != null;

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
