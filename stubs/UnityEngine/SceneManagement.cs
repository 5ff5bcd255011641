// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement): scenes by name, loaded on the
// next frame, built by the builder the host added; Single mode destroys what is not DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;

        public GameObject[] GetRootGameObjects()
        {
            SceneData scene = data;
            return Host.LiveObjects().Where(g => g.transform.parent == null && g.sceneData == scene).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<Action> pending = new List<Action>();
        static SceneData active, building;
        internal static SceneData prefabScene, dontDestroyScene;

        internal static SceneData creationScene => building ?? active;

        /// <summary>
        /// Raised after a scene has loaded and its objects have woken.
        /// </summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            buildScenes.Clear();
            loaded.Clear();
            pending.Clear();
            building = null;
            prefabScene = new SceneData { name = "Prefabs" };
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            active = new SceneData { name = "", loaded = true };
            loaded.Add(active);
        }

        internal static void ProcessLoads()
        {
            List<Action> now = pending.ToList();
            pending.Clear();
            now.ForEach(load => load());
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(buildScenes[sceneBuildIndex].name);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            pending.Add(() =>
            {
                Load(sceneName, mode);
                operation.done = true;
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            pending.Add(() =>
            {
                SceneData scene = loaded.FirstOrDefault(s => s.name == sceneName);
                // Unity will not unload the last loaded scene, but here that scene is unloaded
                // anyway. Active then becomes null, and GetActiveScene turns that into a scene
                // with a null name.
                if (scene != null) Unload(scene);
                if (active == scene) active = loaded.FirstOrDefault();
                operation.done = true;
            });
            return operation;
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                Host.DestroyNow(root);
            }
            scene.loaded = false;
            loaded.Remove(scene);
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                loaded.ToList().ForEach(Unload);
            }
            int index = buildScenes.FindIndex(s => s.name == sceneName);
            // A name absent from buildScenes still yields an empty, loaded scene that becomes
            // active in Single mode and raises sceneLoaded, whereas Unity logs an error and loads
            // nothing.
            var scene = new SceneData { name = sceneName, loaded = true };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            building = scene;
            try
            {
                if (index >= 0) Host.Build(buildScenes[index].build);
            }
            finally
            {
                building = null;
            }
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                Host.Refresh(root);
            }
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = loaded.FirstOrDefault(s => new Scene(s).name == scene.name && s.loaded);
            if (data == null) return false;
            active = data;
            return true;
        }

        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));

        public static Scene[] GetAllScenes() => loaded.Select(s => new Scene(s)).ToArray();
    }
}
