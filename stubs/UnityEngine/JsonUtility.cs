// Stand-in for UnityEngine (Unity engine core): JsonUtility, on Newtonsoft.Json with Unity's serialization rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Fields only, as Unity serializes them: public or [SerializeField], not static, readonly or [NonSerialized], of a
    // serializable type; UnityEngine.Object references are left out. A serializable dictionary (SerializableDictionary)
    // reads and writes as a plain JSON object, enum keys by name.
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new UnityFieldResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace });

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                serializer.Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Unity throws an ArgumentException when the type is a MonoBehaviour or ScriptableObject;
        /// this stub has no such check.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
                return serializer.Deserialize(reader, type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => FromJsonOverwrite(json, objectToOverwrite, null);

        // Host-side (not JsonUtility API): with reference, UnityEngine.Object fields are read too, each a name that
        // reference gives the object of (an asset's data naming other assets, or parts of its build).
        public static void FromJsonOverwrite(string json, object objectToOverwrite, Func<string, Type, Object> reference)
        {
            var s = reference == null ? serializer : JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = withReferences, ObjectCreationHandling = ObjectCreationHandling.Replace, Converters = { new ReferenceConverter(reference) } });
            using (var reader = new JsonTextReader(new StringReader(json)))
                s.Populate(reader, objectToOverwrite);
        }

        static readonly UnityFieldResolver withReferences = new UnityFieldResolver { References = true };

        class ReferenceConverter : JsonConverter
        {
            readonly Func<string, Type, Object> reference;

            public ReferenceConverter(Func<string, Type, Object> reference) => this.reference = reference;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var name = reader.Value as string;
                reader.Skip();
                return name == null ? null : reference(name, objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }

        class UnityFieldResolver : DefaultContractResolver
        {
            public bool References;

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (var t = objectType; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                {
                    // Stand-in types keep all their fields: they hold what Unity keeps natively.
                    bool stub = t.Assembly == typeof(Object).Assembly;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || !IsSerializable(f.FieldType) || !names.Add(f.Name))
                            continue;
                        if (stub || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                // As Unity's serializer: a class without a parameterless constructor is made without running one.
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            static bool IsEngineBase(Type t) => typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly;

            bool IsSerializable(Type t)
            {
                if (t.IsArray)
                    return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    return IsSerializable(t.GetGenericArguments()[0]);
                if (typeof(Object).IsAssignableFrom(t))
                    return References;
                if (typeof(Delegate).IsAssignableFrom(t) || Nullable.GetUnderlyingType(t) != null)
                    return false;
                if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                    return true;
                if (t.Assembly == typeof(Object).Assembly)
                    return true;
                // System collections (Dictionary...) only through a class of the project that takes Unity's callbacks.
                return !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                    && (typeof(ISerializationCallbackReceiver).IsAssignableFrom(t) || !(t.Namespace ?? "").StartsWith("System"));
            }
        }
    }
}
