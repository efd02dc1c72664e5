// Stand-in for UnityEngine.SceneManagement (Unity engine core): scenes holding root objects; LoadScene hands the new scene to a builder the Player sets (a scene not in the build logs an error and is not loaded).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly SceneManager.SceneData data;

        internal Scene(SceneManager.SceneData data) => this.data = data;
        public int handle => data != null ? data.handle : 0;
        public string name => data?.name;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data != null ? data.roots.Select(t => t.gameObject).ToArray() : new GameObject[0];
        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handle == rhs.handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handle != rhs.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            static int lastHandle;
            public readonly int handle = ++lastHandle;
            public string name;
            public bool loaded = true;
            public readonly List<Transform> roots = new List<Transform>();
        }

        static SceneData active = new SceneData { name = "Main" };
        static string pendingLoad;
        static SceneData dontDestroy;

        // Set by the Player: fills the newly active scene named by its argument.
        public static Action<string> OnBuildScene;

        // Set by the Player: whether a scene is in the build settings.
        public static Func<string, bool> InBuild;

        public static Scene GetActiveScene() => new Scene(active);

        // As in Unity the load completes on the next frame: the current scene's objects (not
        // DontDestroyOnLoad ones) are destroyed, then a new active scene is built by OnBuildScene.
        // A scene not in the build is not loaded: an error is logged and the current scene stays.
        public static void LoadScene(string sceneName)
        {
            if (InBuild != null && !InBuild(sceneName))
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            else
                pendingLoad = sceneName;
        }

        internal static void ApplyPendingLoad()
        {
            if (pendingLoad == null)
                return;
            var sceneName = pendingLoad;
            pendingLoad = null;
            var old = active;
            foreach (var root in old.roots.ToArray())
                Host.DestroyNow(root.gameObject);
            old.loaded = false;
            active = new SceneData { name = sceneName };
            Time.levelLoadTime = Time.time;
            OnBuildScene?.Invoke(sceneName);
        }

        internal static void AddRoot(Transform t, SceneData scene)
        {
            scene = scene != null && scene.loaded ? scene : active;
            t.gameObjectRef.sceneData = scene;
            scene.roots.Add(t);
        }

        internal static void MoveToDontDestroy(Transform root)
        {
            dontDestroy = dontDestroy ?? new SceneData { name = "DontDestroyOnLoad" };
            root.SiblingList.Remove(root);
            root.gameObjectRef.sceneData = dontDestroy;
            dontDestroy.roots.Add(root);
        }

        internal static Transform[] AllRoots() => active.roots.Concat(dontDestroy?.roots ?? new List<Transform>()).ToArray();

        internal static void Reset()
        {
            pendingLoad = null;
            dontDestroy = null;
            active = new SceneData { name = "Main" };
        }
    }
}
