using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VallerioUtils
{
    /// <summary>
    /// Base for behaviours that exist once per scene. Any object of a scene finds the scene's
    /// instance through Instance&lt;T&gt;; it is cached per scene and dropped when destroyed.
    /// </summary>
    public abstract class InSceneUniqueBehaviour : MonoBehaviour
    {
        private static readonly Dictionary<Scene, Dictionary<Type, InSceneUniqueBehaviour>> instances =
            new Dictionary<Scene, Dictionary<Type, InSceneUniqueBehaviour>>();

        /// <summary>
        /// The T in go's scene, inactive ones included; null when the scene has none.
        /// </summary>
        public static T Instance<T>(GameObject go) where T : InSceneUniqueBehaviour
        {
            var scene = go.scene;
            if (instances.TryGetValue(scene, out var byType) && byType.TryGetValue(typeof(T), out var cached) && cached != null)
            {
                return (T)cached;
            }

            foreach (var root in scene.GetRootGameObjects())
            {
                var found = root.GetComponentInChildren<T>(true);
                if (found != null)
                {
                    Register(scene, typeof(T), found);
                    return found;
                }
            }
            return null;
        }

        private static void Register(Scene scene, Type type, InSceneUniqueBehaviour behaviour)
        {
            if (!instances.TryGetValue(scene, out var byType))
            {
                byType = new Dictionary<Type, InSceneUniqueBehaviour>();
                instances.Add(scene, byType);
            }
            // The first live instance of a scene stays the one returned.
            if (!byType.TryGetValue(type, out var current) || current == null)
            {
                byType[type] = behaviour;
            }
        }

        protected virtual void Awake()
        {
            Register(gameObject.scene, GetType(), this);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDestroy()
        {
            foreach (var byType in instances.Values)
            {
                var types = new List<Type>();
                foreach (var pair in byType)
                {
                    if (ReferenceEquals(pair.Value, this))
                    {
                        types.Add(pair.Key);
                    }
                }
                types.ForEach(t => byType.Remove(t));
            }
        }
    }
}
