// Stand-in for UnityEngine.SceneManagement: scenes come from Host.Scenes; loads run at the start
// of the next frame, as Unity's do.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public int handle { get { return data == null ? 0 : data.GetHashCode(); } }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(Host.activeScene); }
        public static Scene GetSceneByName(string name) { return new Scene(Host.loaded.FirstOrDefault(s => s.name == name)); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Host.activeScene = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(Host.Scenes.Keys.ElementAtOrDefault(sceneBuildIndex) ?? sceneBuildIndex.ToString(), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Host.Scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            Host.QueueSceneOp(() => Host.LoadNow(sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity also returns null when asked to unload the last loaded scene. This stub queues
            // that unload anyway, so only a scene that is not loaded gives null.
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            Host.QueueSceneOp(() =>
            {
                Host.UnloadNow(scene.data);
                op.isDone = true;
            });
            return op;
        }


        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
    }
}
