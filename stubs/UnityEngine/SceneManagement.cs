// Plain stand-in of UnityEngine.SceneManagement: loads the scenes that the host registers in
// Host.Scenes, at the end of the frame.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static string active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new() { name = active };
        public static void LoadScene(string name) => Host.RequestLoad(name);
        internal static void Loaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        internal static void Reset() => sceneLoaded = null;
    }
}
