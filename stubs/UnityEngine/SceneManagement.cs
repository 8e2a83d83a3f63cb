// Stand-in for the Unity engine's scene manager. Scene files are not written: the host registers,
// under each scene's name, what builds that scene's root objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public class Scene
    {
        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Inactive roots included.
        /// </summary>
        public GameObject[] GetRootGameObjects()
            => Engine.gameObjects.FindAll(go => go.transform.parent == null && go.sceneValue == this).ToArray();
    }

    public static class SceneManager
    {
        internal static readonly Scene dontDestroyOnLoad = new Scene("DontDestroyOnLoad");
        static readonly List<Scene> loadedScenes = new List<Scene> { new Scene("Main") };
        static Scene activeScene = loadedScenes[0];
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation operation)> pendingLoads = new List<(string, AsyncOperation)>();

        /// <summary>
        /// Host: what builds the root objects of the named scene, standing for its scene file.
        /// </summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>
        /// Done on a later frame.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            pendingLoads.Add((sceneName, operation));
            return operation;
        }

        public static Scene GetActiveScene() => activeScene;

        public static Scene GetSceneByName(string name) => loadedScenes.Find(scene => scene.name == name);

        public static bool SetActiveScene(Scene scene)
        {
            if (!loadedScenes.Contains(scene))
                return false;
            activeScene = scene;
            return true;
        }

        /// <summary>
        /// A Single load destroys every object of the loaded scenes but those kept by
        /// DontDestroyOnLoad; the new scene is active while it is built.
        /// </summary>
        internal static void FinishLoads()
        {
            foreach (var (name, operation) in pendingLoads.ToArray())
            {
                pendingLoads.RemoveAt(0);
                if (!builders.TryGetValue(name, out var build))
                {
                    Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                    continue;
                }
                foreach (var scene in loadedScenes)
                    foreach (var root in scene.GetRootGameObjects())
                        Object.Destroy(root);
                loadedScenes.Clear();
                activeScene = new Scene(name);
                loadedScenes.Add(activeScene);
                build();
                operation.isDone = true;
            }
        }
    }
}
