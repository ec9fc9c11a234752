// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by EngineHost.SceneBuilder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static Scene activeScene;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return activeScene; }
        internal static void Quit() { sceneLoaded = null; }

        // Destroys the root objects not marked DontDestroyOnLoad, then builds the new scene's objects.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.transform.parent is null && !go.persistent) Object.Destroy(go);
            }
            EngineHost.SceneBuilder?.Invoke(sceneName);
            activeScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}
