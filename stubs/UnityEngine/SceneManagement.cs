// Stand-in for UnityEngine.SceneManagement: a scene loads by running the builder the host registered for its name, at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }

        public Scene(string name) => this.name = name;

        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<(string name, AsyncOperation operation)> pending = new List<(string, AsyncOperation)>();
        private static Scene activeScene = new Scene("");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void AddBuilder(string sceneName, Action builder) => builders[sceneName] = builder;

        public static Scene GetActiveScene() => activeScene;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // An unknown scene throws here. Unity logs an error instead.
            if (!builders.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' has no builder");
            var operation = new AsyncOperation();
            pending.Add((sceneName, operation));
            return operation;
        }

        internal static void LoadPending()
        {
            var loads = new List<(string name, AsyncOperation operation)>(pending);
            pending.Clear();
            foreach (var (name, operation) in loads)
            {
                Engine.UnloadScene();
                activeScene = new Scene(name);
                Time.LevelLoaded();
                builders[name]();
                operation.Complete();
                sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            activeScene = new Scene("");
            sceneLoaded = null;
        }
    }
}
