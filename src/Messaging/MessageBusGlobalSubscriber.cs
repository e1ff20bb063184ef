using System;
using Zaltanix.Messaging;
using Zenject;

namespace Zaltanix.Kernel
{
    /// <summary>
    /// Subscribes on the scene bus or on the global bus; a notification reaches both.
    /// </summary>
    public interface IMessageBusGlobalSubscriber
    {
        void Subscribe<T>(Action<IMessageBusEvent> handler);
        void UnSubscribe<T>(Action<IMessageBusEvent> handler);
        void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> handler);
        void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> handler);
        void Notify<T>(IMessageBusEvent data);

        /// <summary>
        /// Drops every global subscription; the scene bus keeps its own.
        /// </summary>
        void ClearAll();

        /// <summary>
        /// Notifies with the event's own type as the key.
        /// </summary>
        void Notify<T>(T data) where T : IMessageBusEvent
        {
            Notify<T>((IMessageBusEvent)data);
        }
    }

    public class MessageBusGlobalSubscriber : IMessageBusGlobalSubscriber
    {
        [Inject] private IMessageBus _sceneBus;

        private readonly MessageBus _globalBus = new MessageBus();

        public void Subscribe<T>(Action<IMessageBusEvent> handler)
        {
            _sceneBus.Subscribe<T>(handler);
        }

        public void UnSubscribe<T>(Action<IMessageBusEvent> handler)
        {
            _sceneBus.UnSubscribe<T>(handler);
        }

        public void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> handler)
        {
            _globalBus.Subscribe<T>(handler);
        }

        public void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> handler)
        {
            _globalBus.UnSubscribe<T>(handler);
        }

        public void Notify<T>(IMessageBusEvent data)
        {
            _globalBus.Notify<T>(data);
            _sceneBus.Notify<T>(data);
        }

        public void ClearAll()
        {
            _globalBus.ClearAll();
        }
    }
}
