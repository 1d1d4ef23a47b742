// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement). A scene is a
// builder the host registers; loading destroys what is not kept, runs the builder, then raises
// sceneLoaded. A load takes effect at the end of the frame; an asynchronous one a frame later.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static Scene active = new Scene { name = string.Empty };
        private static int pendingIndex = -1;
        private static int pendingDelay;
        private static AsyncOperation pendingOperation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded = (s, m) => { };

        /// <summary>Host API: scenes get build indexes in the order they are registered.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, builder));
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));

        public static void LoadScene(int sceneBuildIndex) => Queue(sceneBuildIndex, 0, null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            Queue(sceneBuildIndex, 1, operation);
            return operation;
        }

        private static int IndexOf(string sceneName)
        {
            int index = scenes.FindIndex(s => s.Key == sceneName);
            if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
            return index;
        }

        private static void Queue(int index, int delay, AsyncOperation operation)
        {
            // An index out of range is dropped with no message, whereas Unity logs an error; an
            // unknown name has already been logged by IndexOf.
            if (index < 0 || index >= scenes.Count) return;
            pendingIndex = index;
            pendingDelay = delay;
            pendingOperation = operation;
        }

        internal static void ProcessPendingLoad()
        {
            if (pendingIndex < 0) return;
            if (pendingDelay-- > 0) return;
            int index = pendingIndex;
            var operation = pendingOperation;
            pendingIndex = -1;
            pendingOperation = null;
            EngineHost.UnloadScene();
            active = new Scene { name = scenes[index].Key };
            scenes[index].Value();
            if (operation != null) operation.isDone = true;
            // The mode is always Single, because every load here replaces the scene.
            sceneLoaded(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            scenes.Clear();
            pendingIndex = -1;
            pendingOperation = null;
            active = new Scene { name = string.Empty };
            sceneLoaded = (s, m) => { };
        }
    }
}
