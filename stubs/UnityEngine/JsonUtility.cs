// Stand-in for the game engine's JsonUtility: fills the fields the engine serializes (public or
// [SerializeField], not static, readonly or [NonSerialized]); properties are left alone. A field
// holding an asset is written as the asset's name under Resources, and loaded from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, _settings);

        private class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                        if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                if (typeof(Object).IsAssignableFrom(property.PropertyType)) property.Converter = new AssetReference();
                return property;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // The field's type is not checked. Dictionaries and classes without [Serializable]
                // are filled here, while the engine skips them.
                return base.CreateProperties(type, MemberSerialization.Fields).Where(p => !p.Ignored).ToList();
            }
        }

        private class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            /// <summary>
            /// Reads the name written by WriteJson and loads the asset of that type from Resources.
            /// The engine itself stores such fields by instance ID, not by a Resources path.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.Value == null ? null : Resources.Load((string)reader.Value, objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Object)value)?.name);
        }
    }
}
