/*
 * Stand-in for the engine's serialization rules, as a Newtonsoft.Json contract: only fields
 * (public ones, and non-public ones marked [SerializeField]), base class fields included, no
 * properties, no sets. Prefab and sound clip references are read as blank placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal sealed class UnityContract : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            Converters = { new AssetConverter() }
        };

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return !f.FieldType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISet<>));
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            for (Type t = objectType; t != null; t = t.BaseType)
            {
                members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(IsSerialized));
            }
            return members;
        }

        // Non-public [SerializeField] fields are read and written too.
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }

    // References to prefabs and sound clips, as {"name": ...} (plus "length" for a clip): a blank
    // named prefab, a silent clip of that length.
    internal sealed class AssetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(GameObject) || objectType == typeof(AudioClip);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject o = JObject.Load(reader);
            if (objectType == typeof(GameObject)) return Engine.CreatePrefab((string)o["name"]);
            return new AudioClip((string)o["name"], (float)o["length"]);
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
