/*
 * Lets Json.NET write and read the anti-cheat obscured int, float, bool and string wrappers as
 * plain JSON values. WriteJson writes the wrapper's ToString text as a JSON string. ReadJson turns
 * the raw token value into text and parses it into the matching wrapper, after stripping the
 * Nullable layer from the three value types.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace zaltanix.json
{
    public class ACTJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Each value wrapper is accepted both bare and as Nullable. That is why ReadJson has
            // to unwrap the Nullable type before it matches on type.
            if (objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredInt?))
            {
                return true;
            }

            if (objectType == typeof(ObscuredFloat) || objectType == typeof(ObscuredFloat?))
            {
                return true;
            }

            if (objectType == typeof(ObscuredBool) || objectType == typeof(ObscuredBool?))
            {
                return true;
            }

            if (objectType == typeof(ObscuredString))
            {
                return true;
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string objectString;

            // A boxed Nullable that holds a value boxes as its underlying wrapper, so these checks
            // also cover the nullable forms.
            if (value is ObscuredInt || value is ObscuredFloat || value is ObscuredBool ||
                value is ObscuredString)
            {
                objectString = value.ToString();
            }
            else
            {
                throw new Exception("Unexpected value when converting object. Expected ObscuredType");
            }

            // The written token is always a JSON string, never a JSON number or boolean.
            writer.WriteValue(objectString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A nullable type reads as its underlying type; a JSON null gives null.
            Type underlyingType = Nullable.GetUnderlyingType(objectType);
            if (underlyingType != null)
            {
                if (reader.Value == null)
                {
                    return null;
                }

                objectType = underlyingType;
            }

            if (objectType == typeof(ObscuredInt))
            {
                // Parsing the text of reader.Value accepts both a JSON number 5 and a JSON string
                // "5", and gives 5 either way.
                return (ObscuredInt)Int32.Parse(reader.Value.ToString());
            }

            if (objectType == typeof(ObscuredFloat))
            {
                return (ObscuredFloat)Single.Parse(reader.Value.ToString());
            }

            if (objectType == typeof(ObscuredBool))
            {
                // A JSON true arrives as a bool whose ToString is "True", which Boolean.Parse
                // accepts, as it does the string "true".
                return (ObscuredBool)Boolean.Parse(reader.Value.ToString());
            }

            if (objectType == typeof(ObscuredString))
            {
                ObscuredString objectString = null;
                if (reader.Value != null)
                {
                    objectString = reader.Value.ToString();
                }

                return objectString;
            }

            return null;
        }
    }
}
