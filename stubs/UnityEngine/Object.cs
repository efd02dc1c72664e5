// Stand-in for UnityEngine (Unity engine core): Object with Unity's null rule, Instantiate (hierarchy clone with remapped references) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;
        int instanceId = Interlocked.Increment(ref lastInstanceId);
        string objectName = "";
        internal bool isDestroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other == null ? !IsAlive(this) : other is Object o && this == o;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        static bool IsAlive(Object o) => (object)o != null && !o.isDestroyed;
        public static implicit operator bool(Object exists) => IsAlive(exists);

        // Unity's rule: a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null)
                return !IsAlive(y);
            if ((object)y == null)
                return !IsAlive(x);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        // Copy of a non-scene object (ScriptableObject, Material...).
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref lastInstanceId);
            Cloner.CopyFields(this, copy, GetType(), new Dictionary<Object, Object>(), new Dictionary<object, object>());
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                Host.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this moves its whole root hierarchy. Unity instead warns that
            // DontDestroyOnLoad only works for root GameObjects or components on them.
            if (go != null)
                SceneManager.MoveToDontDestroy(go.transform.root);
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindAll<T>();
            return all.Count > 0 ? all[0] : null;
        }

        // Active GameObjects and their components, in hierarchy order.
        internal static List<T> FindAll<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var root in SceneManager.AllRoots())
            {
                if (typeof(T) == typeof(GameObject))
                {
                    foreach (var t in root.GetComponentsInChildren<Transform>())
                        result.Add(t.gameObjectRef as T);
                }
                else
                    result.AddRange(root.GetComponentsInChildren<T>());
            }
            return result;
        }
    }

    // Instantiate: a new hierarchy of GameObjects and components; references into the source
    // hierarchy are remapped to the clone. Fields are copied the way Unity's serializer copies them.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                    Host.Load(so);
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Host.suspend++;
            try
            {
                root = CloneTree(srcRoot, null, map, pairs);
                root.name = srcRoot.name + "(Clone)";
                var seen = new Dictionary<object, object>();
                foreach (var pair in pairs)
                {
                    if (pair.Key is Behaviour sb)
                        ((Behaviour)pair.Value).enabledFlag = sb.enabledFlag;
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, seen);
                }
                var t = root.transform;
                var src = srcRoot.transform;
                if (position.HasValue)
                {
                    if (parent != null)
                        t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        t.localPosition = src.position;
                        t.localRotation = src.rotation;
                        t.localScale = src.lossyScale;
                    }
                    t.SetParent(parent, worldPositionStays);
                }
            }
            finally
            {
                Host.suspend--;
            }
            Host.RefreshTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name) { activeSelfFlag = src.activeSelfFlag, layer = src.layer, tag = src.tag };
            map[src] = go;
            if (src.transform is RectTransform)
                go.AddComponent(typeof(RectTransform));
            var st = src.transform;
            var dt = go.transform;
            st.CopyLocalTo(dt);
            if (parent != null)
                dt.SetParent(parent, false);
            map[st] = dt;
            for (int i = 1; i < src.components.Count; i++)
            {
                var sc = src.components[i];
                var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
                dc.gameObjectRef = go;
                go.components.Add(dc);
                map[sc] = dc;
                pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
            }
            foreach (var child in st.children)
                CloneTree(child.gameObject, dt, map, pairs);
            return go;
        }

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        // Project types: only what Unity serializes (public or [SerializeField], of a serializable type).
        // Stand-in types (this assembly): every field but delegates and [NonSerialized], as their state stands for Unity's native data.
        internal static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            for (var t = type; !IsEngineBase(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!stub && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializable(f.FieldType)))
                        continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map, seen));
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            // The recursion accepts jagged arrays and nested lists such as List<List<int>>. Unity
            // does not serialize nested containers, so it leaves such fields out of a copy.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Any value type except Nullable counts here, including structs without [Serializable]
            // and System structs. Unity serializes only [Serializable] custom structs and its own
            // known struct types.
            if (t.IsValueType)
                return !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
            return IsPlainSerializableClass(t);
        }

        // A [Serializable] class of the project or a stand-in; one with serialization callbacks may extend a System collection.
        static bool IsPlainSerializableClass(Type t)
        {
            if (t.IsAbstract || !t.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(t))
                return false;
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(t))
                return true;
            for (var b = t; b != typeof(object); b = b.BaseType)
            {
                var ns = b.Namespace ?? "";
                if (ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft."))
                    return false;
            }
            return true;
        }

        static object Remap(object value, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            // A null field stays null in the copy. Unity's serializer instead fills a null field
            // of a serializable class or list type with a new empty instance.
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate)
                return value;
            // Through the seen map, two fields that share one plain class instance also share one
            // copy, and cycles are kept. Unity serializes such classes inline by value, so shared
            // references come out as separate copies and cycles are cut at a depth limit.
            if (seen.TryGetValue(value, out var done))
                return done;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                seen[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map, seen), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                seen[value] = copy;
                foreach (var item in (IList)value)
                    copy.Add(Remap(item, map, seen));
                return copy;
            }
            if (IsPlainSerializableClass(type))
            {
                bool hasCtor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                var copy = hasCtor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                seen[value] = copy;
                (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                CopyFields(value, copy, type, map, seen);
                (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return copy;
            }
            return value;
        }
    }
}
