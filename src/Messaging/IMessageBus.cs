using System;

namespace Zaltanix.Messaging
{
    /// <summary>
    /// Marks the events that travel on a message bus.
    /// </summary>
    public interface IMessageBusEvent
    {
    }

    /// <summary>
    /// A bus whose handlers are keyed by an event type.
    /// </summary>
    public interface IMessageBus
    {
        void ClearAll();
        void Subscribe<T>(Action<IMessageBusEvent> handlerToAdd);
        void UnSubscribe<T>(Action<IMessageBusEvent> handlerToRemove);
        bool Contains<T>();
        void Notify<T>(IMessageBusEvent data);
        int Count();
        void Clear();

        /// <summary>
        /// Notifies with the event's own type as the key: Notify(new SomeEvent(...)).
        /// </summary>
        void Notify<T>(T data) where T : IMessageBusEvent
        {
            Notify<T>((IMessageBusEvent)data);
        }
    }
}
