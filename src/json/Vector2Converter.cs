/*
 * Writes a Unity Vector2 as a JSON object with x and y number properties. Reading is left to
 * Json.NET's default handling because CanRead is false.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace zaltanix.json
{
    public class Vector2Converter : JsonConverter {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            // The cast relies on CanConvert having limited value to Vector2. A value of another
            // type would throw here.
            var vector = (Vector2)value;

            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(vector.x);
            writer.WritePropertyName("y");
            writer.WriteValue(vector.y);
            writer.WriteEndObject();
        }

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(Vector2);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer) {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }

        public override bool CanRead => false;
    }
}
