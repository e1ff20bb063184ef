/*
 * Declares a JSON service and its Newtonsoft.Json implementation. Both calls share one settings
 * object, so writing and populating go through the same converters.
 */
using Newtonsoft.Json;

namespace zaltanix.json
{
    public interface IJsonSystem
    {
        string SerializeObject(object value);
        void PopulateObject(string json, object target);
    }

    /// <summary>
    /// Newtonsoft.Json with the project's converters.
    /// </summary>
    public class JsonSystem : IJsonSystem
    {
        /// <summary>
        /// The converters are built once per JsonSystem and reused by every call.
        /// </summary>
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            Converters =
            {
                new ACTJsonConverter(), new IntReactivePropertyConverter(), new StringReactivePropertyConverter(),
                new Vector2Converter(), new HaxeConverter()
            }
        };

        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        public void PopulateObject(string json, object target)
        {
            // Fills the members of the existing target instead of creating a new object.
            JsonConvert.PopulateObject(json, target, _settings);
        }
    }
}
