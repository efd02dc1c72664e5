// Stand-in for i5 Toolkit (i5.Toolkit.Core.Utilities): the persistent (DontDestroyOnLoad) scene, and the object pool's request.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace i5.Toolkit.Core.Utilities
{
    public static class PersistenceScene
    {
        // The scene that DontDestroyOnLoad objects live in, found through a marker object that is then destroyed.
        public static Scene GetPersistentScene()
        {
            var marker = new GameObject("PersistenceSceneMarker");
            UnityEngine.Object.DontDestroyOnLoad(marker);
            var scene = marker.scene;
            UnityEngine.Object.Destroy(marker);
            return scene;
        }

        public static void MarkPersistent(GameObject gameObject) => UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }

    public static class ObjectPool<T>
    {
        // The program never releases a resource to the pool, so a request always makes a new one.
        public static T RequestResource(Func<T> createResource) => createResource();
    }
}
