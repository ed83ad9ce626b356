// Stand-in for Unity's UnityEngine.JsonUtility, handed on to Newtonsoft.Json with Unity's rules: fields only (public or
// [SerializeField]), no constructor needed, extra keys ignored; an asset reference (Sprite, AudioClip, ...) is written as its name.
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new()
        {
            ContractResolver = new FieldsResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new AssetByName() },
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings) ?? Object.New(type);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        public static string ToJson(object obj) => ToJson(obj, false);
        /// <summary>
        /// Newtonsoft writes a top-level array as a JSON array and writes dictionary fields in
        /// full, whereas Unity's JsonUtility gives {} for a top-level array and skips dictionary
        /// fields.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new System.Collections.Generic.List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface) c.DefaultCreator = () => Object.New(objectType);
                return c;
            }
        }

        sealed class AssetByName : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t);

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var name = reader.TokenType == JsonToken.String ? (string)reader.Value : Newtonsoft.Json.Linq.JToken.Load(reader)["name"]?.ToString();
                var asset = (Object)Object.New(type);
                asset.name = name;
                return asset;
            }

            /// <summary>
            /// Unity's JsonUtility writes a reference to such an object as its instance ID, whereas
            /// here it is the name, and reading makes a new object with only that name set.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Object)value)?.name);
        }
    }
}
