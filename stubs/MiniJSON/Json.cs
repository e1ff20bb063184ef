// Replacement for the MiniJSON helper: Serialize and Deserialize over dictionaries, lists, strings,
// numbers, bools and null. Any other object is written as the string its ToString() gives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers long or double; null on bad text.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                JToken token = JToken.ReadFrom(reader);
                // Any text after the first value makes the result null here. MiniJSON parses the
                // first value and ignores the rest, so "1 2" gives 1 there but null here.
                return reader.Read() ? null : Convert(token);
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        private static object Convert(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty p in obj.Properties()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JArray arr:
                    var list = new List<object>();
                    foreach (JToken item in arr) list.Add(Convert(item));
                    return list;
                case JValue v when v.Type == JTokenType.Integer: return System.Convert.ToInt64(v.Value, CultureInfo.InvariantCulture);
                case JValue v when v.Type == JTokenType.Float: return System.Convert.ToDouble(v.Value, CultureInfo.InvariantCulture);
                default: return ((JValue)token).Value;
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(obj, sb);
            return sb.ToString();
        }

        private static void Write(object value, StringBuilder sb)
        {
            switch (value)
            {
                case null: sb.Append("null"); break;
                case string s: WriteString(s, sb); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case IDictionary dict:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(e.Key.ToString(), sb);
                        sb.Append(':');
                        Write(e.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(list[i], sb);
                    }
                    sb.Append(']');
                    break;
                case char c: WriteString(c.ToString(), sb); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                    sb.Append(n.ToString(CultureInfo.InvariantCulture));
                    break;
                default: WriteString(value.ToString(), sb); break;
            }
        }

        private static void WriteString(string s, StringBuilder sb) => sb.Append(JsonConvert.ToString(s));
    }
}
