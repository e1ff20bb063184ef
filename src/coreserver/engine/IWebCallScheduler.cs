using zaltanix.coreserver.calls;

namespace Zaltanix.Core.Game.Server.Engine
{
    /// <summary>
    /// Queues the calls that are not sent at once; GetNextCallToProcess gives null when none waits.
    /// </summary>
    public interface IWebCallScheduler
    {
        void AddRequest(CallBase callToEnqueue);
        CallBase GetNextCallToProcess();
        void Clear();
    }
}
