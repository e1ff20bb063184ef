using Newtonsoft.Json;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A call that carries the server time of the change it reports.
    /// </summary>
    public class CallWithTime : CallBase
    {
        [JsonIgnore]
        public int Time
        {
            get { return Get<int>("time"); }
            set { Set("time", value); }
        }
    }
}
