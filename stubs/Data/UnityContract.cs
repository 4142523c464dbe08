/*
 * Stand-in for the engine's serialization rules, as a Newtonsoft.Json contract: only fields
 * (public ones, and non-public ones marked [SerializeField]), base class fields included, no
 * properties, no dictionaries or sets. Art assets and prefab references are read as blank named
 * placeholders.
 */
using System;
using System.Collections;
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
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new ColorReader(), new AssetConverter() }
        };

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            Type t = f.FieldType;
            return !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && !t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISet<>));
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var chain = new List<Type>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var members = new List<MemberInfo>();
            foreach (Type t in chain)
            {
                members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(IsSerialized));
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.PropertyName = member.Name;
            property.Readable = true;
            property.Writable = true;
            property.Ignored = false;
            return property;
        }
    }

    // A colour's missing alpha reads as 1, other missing channels as 0.
    internal sealed class ColorReader : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Color);
        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return default(Color);
            JObject o = JObject.Load(reader);
            return new Color((float?)o["r"] ?? 0f, (float?)o["g"] ?? 0f, (float?)o["b"] ?? 0f, (float?)o["a"] ?? 1f);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }

    // References to engine objects other than ScriptableObjects: null, a name, or {"name": ...}
    // (plus "length" for an AudioClip). A component reference becomes a component on a blank
    // prefab, filled from the object's other keys.
    internal sealed class AssetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            typeof(Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            JObject o = null;
            string name;
            if (reader.TokenType == JsonToken.String)
            {
                name = (string)reader.Value;
            }
            else
            {
                o = JObject.Load(reader);
                name = (string)o["name"];
            }
            if (objectType == typeof(GameObject)) return Engine.CreatePrefab(name ?? "");
            if (typeof(Component).IsAssignableFrom(objectType))
            {
                if (objectType.IsAbstract) return null;
                Component c = Engine.CreatePrefab(name ?? objectType.Name).AddComponent(objectType);
                if (o != null)
                {
                    using JsonReader fields = o.CreateReader();
                    serializer.Populate(fields, c);
                }
                return c;
            }
            if (objectType == typeof(AudioClip)) return new AudioClip(name ?? "", (float?)o?["length"] ?? 0f);
            if (objectType.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(objectType, true);
            asset.name = name ?? "";
            return asset;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var obj = (Object)value;
            if (obj is Component && writer.WriteState == WriteState.Start)
            {
                // A component at the top is written field by field, like any other object.
                var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(value.GetType());
                writer.WriteStartObject();
                foreach (JsonProperty property in contract.Properties)
                {
                    writer.WritePropertyName(property.PropertyName);
                    serializer.Serialize(writer, property.ValueProvider.GetValue(value));
                }
                writer.WriteEndObject();
                return;
            }
            if (!Object.Alive(obj))
            {
                writer.WriteNull();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName("name");
            writer.WriteValue(obj.name);
            if (obj is AudioClip clip)
            {
                writer.WritePropertyName("length");
                writer.WriteValue(clip.length);
            }
            writer.WriteEndObject();
        }
    }
}
