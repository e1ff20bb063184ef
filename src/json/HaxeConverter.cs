/*
 * Converts a Haxe runtime Array to and from a flat JSON array. WriteJson wraps each element in a
 * JValue and writes the resulting JArray. ReadJson lets the serializer read an object[] and wraps
 * that in a new Array.
 */
using System;
using haxe.root;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace zaltanix.json
{
    public class HaxeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(Array))
            {
                return true;
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is Array)
            {
                JArray jArray = new JArray();
                Array array = (Array)value;
                
                for (int i = 0; i < array.length; i++)
                {
                    var js = new JValue(array[i]);
                    jArray.Add(js);
                }

                // The empty converter list writes the built tokens as they are, without passing
                // elements back through any converter.
                jArray.WriteTo(writer, new JsonConverter[] { });
            }
            else
            {
                throw new Exception("Unexpected value when converting object. Expected haxe.root.Array");
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(Array))
            {
                return new Array(serializer.Deserialize<object[]>(reader));
            }

            return null;
        }
    }
}
