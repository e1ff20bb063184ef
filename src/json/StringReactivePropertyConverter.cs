/*
 * Serializes a UniRx ReactiveProperty<string> as its bare string value and reads it back, reusing
 * the existing property instance when the serializer supplies one.
 */
using System;
using Newtonsoft.Json;
using UniRx;

namespace zaltanix.json
{
    public class StringReactivePropertyConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(ReactiveProperty<string>))
            {
                return true;
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ReactiveProperty<string> value1 = (ReactiveProperty<string>) value;
            writer.WriteValue(value1.Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Updating the existing instance rather than replacing it keeps every subscription on
            // the property attached.
            if (existingValue != null)
            {
                ReactiveProperty<string> existingProp = (ReactiveProperty<string>) existingValue;
                existingProp.Value = serializer.Deserialize<string>(reader);
                return existingProp;
            }
            else
            {
                return new ReactiveProperty<string>{Value = serializer.Deserialize<string>(reader)};
            }
        }
    }
}
