/*
 * Base for Json.NET converters that choose the concrete object to build from the loaded JSON. A
 * subclass implements Create, which sees the whole JObject. ReadJson then fills the returned
 * instance with Populate, so Create only has to construct it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace zaltanix.json
{

    /* Can be used for interface, polymorphic classes or base classes defaults */

    public interface IJsonCreationConverter<T>
    {
        JsonConverter Converter { get; }

        T Create(Type objectType, JObject jObject);
    }

    public abstract class JsonCreationConverter<T> : JsonConverter, IJsonCreationConverter<T>
    {
        /// <summary>
        /// Returns the converter itself, so code holding only the interface can register it with a
        /// serializer.
        /// </summary>
        public JsonConverter Converter
        {
            get { return this; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // FromObject(value) does not take the serializer passed in, so that serializer's
            // converters, this one included, are not applied while building the tokens.
            JToken t = JToken.FromObject(value);

            if (t.Type != JTokenType.Object)
            {
                t.WriteTo(writer);
            }
            else
            {
                T obj = (T)value;
                JObject jObject = (JObject)t;

                if (obj != null)
                    jObject.WriteTo(writer);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load JObject from stream
            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject
            T target = Create(objectType, jObject);

            // Populate the object properties
            serializer.Populate(jObject.CreateReader(), target);

            return target;
        }

        public override bool CanConvert(Type objectType)
        {
            // Claims T and every type assignable to it, for example any class implementing T when
            // T is an interface.
            return typeof(T).IsAssignableFrom(objectType);
        }

        public abstract T Create(Type objectType, JObject jObject);
    }
}
