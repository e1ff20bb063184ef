// Replacement for the Haxe C# runtime's JSON parser and printer (haxe.format) and its HTTP client
// (haxe.Http: a blocking GET whose body goes to onData, or whose failure goes to onError).
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using haxe.ds;
using haxe.lang;
using haxe.root;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace haxe.format
{
    /// <summary>Objects become dynamic objects, arrays Array&lt;object&gt;, whole numbers int, others double.</summary>
    public class JsonParser
    {
        private readonly string _str;

        public JsonParser(string str) { _str = str; }

        public object parseRec()
        {
            try
            {
                var reader = new JsonTextReader(new StringReader(_str)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                return Convert(JToken.ReadFrom(reader));
            }
            catch (JsonReaderException e)
            {
                throw new HaxeException("Invalid JSON: " + e.Message);
            }
        }

        private static object Convert(JToken token)
        {
            switch (token)
            {
                case JObject o:
                    var obj = new DynamicObject(new int[0], new object[0], new int[0], new double[0]);
                    foreach (JProperty p in o.Properties()) obj.__hx_setField(p.Name, FieldLookup.hash(p.Name), Convert(p.Value), false);
                    return obj;
                case JArray a:
                    var arr = new Array<object>();
                    foreach (JToken item in a) arr.push(Convert(item));
                    return arr;
                case JValue v when v.Type == JTokenType.Integer:
                    long l = System.Convert.ToInt64(v.Value, CultureInfo.InvariantCulture);
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : (double)l;
                default: return ((JValue)token).Value;
            }
        }
    }

    public class JsonPrinter
    {
        /// <summary>Prints values, arrays, string maps and objects by their fields; the replacer and space are not used here.</summary>
        public static string print(object o, Function replacer, string space)
        {
            // Haxe's JsonPrinter calls the replacer on each key and value and indents nested
            // output with the space string; this stub drops both, so its output is always compact.
            var sb = new StringBuilder();
            Write(o, sb);
            return sb.ToString();
        }

        private static void Write(object v, StringBuilder sb)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case string s: Quote(s, sb); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case double d: sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : Runtime.FormatFloat(d)); break;
                case float f: Write((double)f, sb); break;
                case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                    sb.Append(n.ToString(CultureInfo.InvariantCulture));
                    break;
                case IHxArray a:
                    sb.Append('[');
                    for (int i = 0; i < a.length; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(a.Get(i), sb);
                    }
                    sb.Append(']');
                    break;
                case StringMap map:
                    sb.Append('{');
                    bool first = true;
                    foreach (string key in map.keys())
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Quote(key, sb);
                        sb.Append(':');
                        Write(map.@get(key), sb);
                    }
                    sb.Append('}');
                    break;
                case HxObject o:
                    Array<object> fields = Reflect.fields(o);
                    sb.Append('{');
                    for (int i = 0; i < fields.length; i++)
                    {
                        if (i > 0) sb.Append(',');
                        string name = (string)fields[i];
                        Quote(name, sb);
                        sb.Append(':');
                        Write(Reflect.field(o, name), sb);
                    }
                    sb.Append('}');
                    break;
                default: Quote(v.ToString(), sb); break;
            }
        }

        private static void Quote(string s, StringBuilder sb) => sb.Append(JsonConvert.ToString(s));
    }
}

namespace haxe
{
    public class Http
    {
        private static readonly HttpClient _client = new HttpClient();

        public string url;
        public Function onData;
        public Function onError;

        public Http(string url) { this.url = url; }

        /// <summary>A blocking GET whose body goes to onData; a failure or an error status goes to onError.</summary>
        public void request(object post)
        {
            string body = null, error = null;
            try
            {
                // The post argument is ignored and a GET is always sent, unlike Haxe's Http, which
                // sends a POST when post is true.
                using (HttpResponseMessage response = _client.GetAsync(url).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode) error = "Http Error #" + (int)response.StatusCode;
                    else body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (HttpRequestException e)
            {
                error = e.Message;
            }

            if (error != null)
            {
                onError?.__hx_invoke1_o(0.0, error);
                return;
            }

            onData?.__hx_invoke1_o(0.0, body);
        }
    }
}
