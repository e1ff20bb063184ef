using Newtonsoft.Json;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A call that carries the server time of the change it reports, and sets its parameters by
    /// name.
    /// </summary>
    public class CallWithTime : CallBase
    {
        [JsonIgnore]
        public int Time
        {
            get { return Get<int>("time"); }
            set { Set("time", value); }
        }

        protected void Set(string name, object value)
        {
            callParameters[name] = value;
        }

        protected T Get<T>(string name)
        {
            object value;
            return callParameters.TryGetValue(name, out value) ? (T)value : default(T);
        }
    }
}
