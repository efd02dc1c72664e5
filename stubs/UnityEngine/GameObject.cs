// Stand-in for UnityEngine (Unity engine core): GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal SceneManager.SceneData sceneData;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform { gameObjectRef = this };
            components.Add(t);
            SceneManager.AddRoot(t, null);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !isDestroyed && activeSelfFlag && (transform.parentRef == null || transform.parentRef.gameObjectRef.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObjectRef.sceneData);
        /// <summary>
        /// Any string counts as a tag here and is only compared as text; this stub keeps no list of
        /// defined tags.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        // An active object by name, or by a path from a root ("Root/Child").
        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (var go in FindAll<GameObject>())
            {
                var t = slash < 0 ? (go.name == path ? go.transform : null) : (go.transform.parent == null && go.name == path.Substring(0, slash) ? go.transform.Find(path.Substring(slash + 1)) : null);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined just gives null in this stub, unlike Unity, which throws a
        /// UnityException for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindAll<GameObject>().Find(go => go.CompareTag(tag));

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            activeSelfFlag = value;
            Host.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                    transform.ReplaceWith(new RectTransform());
                return componentType.IsInstanceOfType(transform) ? transform : null;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectRef = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                Host.Refresh(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                    return t;
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components)
            {
                if (c is T t)
                    results.Add(t);
            }
        }

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            results.AddRange(components.FindAll(type.IsInstanceOfType));
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(includeInactive, list);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(includeInactive, results);
        }

        // Depth first, this object first; inactive objects are skipped unless asked for.
        void Collect<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (var c in components)
            {
                if (c is T t)
                    results.Add(t);
            }
            foreach (var child in transform.children)
                child.gameObjectRef.Collect(includeInactive, results);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var results = new List<T>();
            for (var t = transform; t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObjectRef.activeInHierarchy)
                    results.AddRange(t.gameObjectRef.GetComponents<T>());
            }
            return results.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.gameObjectRef.activeInHierarchy)
                    continue;
                var found = t.gameObjectRef.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef.transform;

        public override string name
        {
            get => gameObjectRef != null ? gameObjectRef.name : base.name;
            set
            {
                if (gameObjectRef != null)
                    gameObjectRef.name = value;
                else
                    base.name = value;
            }
        }

        public string tag { get => gameObjectRef.tag; set => gameObjectRef.tag = value; }

        public bool CompareTag(string tag) => gameObjectRef.CompareTag(tag);
        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObjectRef.GetComponents(results);
        public void GetComponents(Type type, List<Component> results) => gameObjectRef.GetComponents(type, results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectRef.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => gameObjectRef.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObjectRef.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObjectRef.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObjectRef.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (this is MonoBehaviour mb)
                    Host.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && !isDestroyed && gameObjectRef != null && gameObjectRef.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Kept by Host: Awake done, Start done, OnEnable called and OnDisable not yet.
        internal bool awoken, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Host.StopAllCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        // Host-side (not Unity API): the asset that a reference in an asset's data names (the start gives its one instance
        // of the class of that name); unset, such references stay empty.
        public static Func<string, Type, Object> FindAsset { get; set; }

        // The asset's data, when it ships as <output>/Assets/<TypeName>.json, is read into the new instance before Awake
        // (a reference there names an asset, see FindAsset).
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity's serializer gives an empty list or array to a serialized field that holds none.
            for (var t = type; t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    bool list = f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                    if (list && f.GetValue(so) == null && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        f.SetValue(so, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                }
            }
            var data = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", type.Name + ".json");
            if (System.IO.File.Exists(data))
                JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(data), so, FindAsset ?? ((name, asset) => null));
            Host.Load(so);
            return so;
        }
    }
}
