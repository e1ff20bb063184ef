using System;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// The server's clock as the server last reported it, kept as an offset from the local UTC
    /// clock; the local UTC clock until the first report.
    /// </summary>
    public class ServerTimeController
    {
        private TimeSpan _offset = TimeSpan.Zero;

        public void SetServerTimestamp(int timestamp)
        {
            _offset = timestamp.ToDate() - DateTime.UtcNow;
        }

        public DateTime GetServerTime()
        {
            return DateTime.UtcNow + _offset;
        }

        public int GetServerTimestamp()
        {
            return GetServerTime().ToTimestamp();
        }
    }
}
