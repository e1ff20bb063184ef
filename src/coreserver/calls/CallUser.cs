namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Registers a new user; the reply carries the session, the server's clock and the player's
    /// data.
    /// </summary>
    public class CallRegister : CallBase
    {
        public string session;
        public int time;

        public CallRegister()
        {
            command = "user/register";
            priority = ePriority.PRIORITY_URGENT;
        }
    }

    /// <summary>
    /// Logs an existing user in; the reply carries what a registration's does.
    /// </summary>
    public class CallLogin : CallRegister
    {
        public CallLogin()
        {
            command = "user/login";
        }
    }

    /// <summary>
    /// The location of the device's address, as the game server finds it.
    /// </summary>
    public class GeoIpResult
    {
        public string ip;
        public string country;
    }

    public interface ICallGeoIp
    {
        /// <summary>
        /// The last location found; null before one is.
        /// </summary>
        GeoIpResult geoData { get; }

        void Localize(System.Action<GeoIpResult> onOk, System.Action onFail);
    }

    public class CallGeoIp : CallBase, ICallGeoIp
    {
        public string ip;
        public string country;

        public CallGeoIp()
        {
            command = "user/geoip";
            priority = ePriority.PRIORITY_URGENT;
        }

        public GeoIpResult geoData { get; private set; }

        public void Localize(System.Action<GeoIpResult> onOk, System.Action onFail)
        {
            Call(reply =>
            {
                geoData = new GeoIpResult { ip = ip, country = country };
                onOk(geoData);
            }, reply => onFail());
        }
    }
}
