using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Frameworks.MVC;
using UniRx;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>
    /// Inbox state. message_count is backed by a reactive property so that views can follow changes
    /// to it.
    /// </summary>
    [Serializable]
    public class InBoxModel
    {
        public int last_refresh;

        /// <summary>
        /// Last messages refresh counter
        /// Value has been incremented notify all observers to re-render lost of message informations
        /// </summary>
        public int message_count
        {
            get
            {
                return _rxMessageCount.Value;
            }
            set
            {
                // Assigning a value different from the current one notifies subscribers. Assigning
                // the same value does not.
                _rxMessageCount.Value = value;
            }
        }

        public IDisposable SubscribeToClaimed(Action<int> onClaimed)
        {
            // The callback runs at once with the current count and then on every change. Dispose
            // the result to stop it.
            return _rxMessageCount.Subscribe(onClaimed);
        }
 
        public Dictionary<string, Message> messages = new Dictionary<string, Message>();

        readonly ReactiveProperty<int> _rxMessageCount = new ReactiveProperty<int>();

    }
}
