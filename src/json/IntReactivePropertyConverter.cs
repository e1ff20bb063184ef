/*
 * Serializes a UniRx ReactiveProperty<int> as its bare int value and reads it back, reusing the
 * existing property instance when the serializer supplies one.
 */
using System;
using Newtonsoft.Json;
using UniRx;

namespace zaltanix.json
{
    public class IntReactivePropertyConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(ReactiveProperty<int>))
            {
                return true;
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ReactiveProperty<int> value1 = (ReactiveProperty<int>) value;
            writer.WriteValue(value1.Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Setting Value on the existing instance keeps its subscriptions attached. Returning a
            // new instance instead would leave those subscribers on the old one.
            if (existingValue != null)
            {
                ReactiveProperty<int> existingProp = (ReactiveProperty<int>) existingValue;
                existingProp.Value = serializer.Deserialize<int>(reader);
                return existingProp;
            }
            else
            {
                return new ReactiveProperty<int>{Value = serializer.Deserialize<int>(reader)};
            }
        }
    }
}
