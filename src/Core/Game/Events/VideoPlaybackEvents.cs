using Zaltanix.Messaging;

namespace Zaltanix.Core.Game.Events
{
    /// <summary>
    /// A rewarded video started playing, with the counts watched before it.
    /// </summary>
    public struct VideoPlaybackStartedEvent : IMessageBusEvent
    {
        public readonly int watchedToday;
        public readonly int watchedTotal;

        public VideoPlaybackStartedEvent(int watchedToday, int watchedTotal)
        {
            this.watchedToday = watchedToday;
            this.watchedTotal = watchedTotal;
        }
    }

    /// <summary>
    /// A rewarded video finished, rewarded or not, with the counts that include it.
    /// </summary>
    public struct VideoPlaybackFinishedEvent : IMessageBusEvent
    {
        public readonly bool rewarded;
        public readonly int watchedToday;
        public readonly int watchedTotal;

        public VideoPlaybackFinishedEvent(bool rewarded, int watchedToday, int watchedTotal)
        {
            this.rewarded = rewarded;
            this.watchedToday = watchedToday;
            this.watchedTotal = watchedTotal;
        }
    }
}
