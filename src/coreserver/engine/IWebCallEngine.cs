using zaltanix.coreserver.calls;

namespace zaltanix.coreserver.engine
{
    public interface IWebCallEngine
    {
        void AddNewCall(CallBase newCall);
        void InitEngine();

        /// <summary>
        /// Drops the queued calls and starts the engine again.
        /// </summary>
        void Stop();
    }
}
