// Stands in for Unity's serializer rules: which fields Unity serializes, used by Instantiate, placeholders, Resources and JsonUtility.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's field rules drive a Newtonsoft.Json resolver here, so the JSON text follows
    /// Newtonsoft's layout rather than that of Unity's own serializer.
    /// </summary>
    static class SerializedFields
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new ConcurrentDictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo[] Of(Type type)
        {
            return cache.GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (Type k = t; k != null && k != typeof(object) && k != typeof(Object); k = k.BaseType) chain.Insert(0, k);
                return chain.SelectMany(k => k.GetFields(Declared)).Where(IsSerialized).ToArray();
            });
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Only the outer rank is checked, so jagged arrays pass, and through the list branch
            // so do lists of arrays or lists; Unity's serializer skips such nested containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static bool IsUnityShaped(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) || (!t.IsPrimitive && !t.IsArray && IsSerializableType(t) && !IsList(t));
        }
    }

    sealed class UnityContractResolver : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        protected override List<MemberInfo> GetSerializableMembers(Type t)
        {
            if (SerializedFields.IsUnityShaped(t)) return SerializedFields.Of(t).Cast<MemberInfo>().ToList();
            return base.GetSerializableMembers(t);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            if (member is FieldInfo f && SerializedFields.IsUnityShaped(f.DeclaringType))
            {
                p.Readable = p.Writable = true;
                p.Ignored = false;
                Type type = f.FieldType;
                Type item = type.IsArray ? type.GetElementType() : SerializedFields.IsList(type) ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type)) p.Converter = ObjectReferenceConverter.Instance;
                if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = ObjectReferenceConverter.Instance;
            }
            return p;
        }
    }

    sealed class ObjectReferenceConverter : JsonConverter
    {
        internal static readonly ObjectReferenceConverter Instance = new ObjectReferenceConverter();

        public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
            if (typeof(ScriptableObject).IsAssignableFrom(objectType))
            {
                ScriptableObject so = ScriptableObject.Create(objectType, false);
                serializer.Populate(reader, so);
                so.Enable();
                return so;
            }
            serializer.Deserialize(reader);
            return Placeholders.Art(objectType, "");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var o = (Object)value;
            // A reference is written as the object's name and read back through Resources.Load,
            // where Unity's JsonUtility writes an instanceID.
            if (o) writer.WriteValue(o.name); else writer.WriteNull();
        }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// There is no check on T, so UnityEngine.Object types are not turned away as they are by
        /// Unity's FromJson, which throws for them.
        /// </summary>
        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, UnityContractResolver.Settings); }
        public static string ToJson(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj, UnityContractResolver.Settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { Newtonsoft.Json.JsonConvert.PopulateObject(json, objectToOverwrite, UnityContractResolver.Settings); }
    }
}
