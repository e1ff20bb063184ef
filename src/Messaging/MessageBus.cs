/*
 * Type-keyed publish/subscribe hub: handlers register under an event type parameter T, and Notify
 * calls every handler stored for that T with the event object. All handlers for one type are
 * combined into a single multicast delegate per dictionary key. A key is removed once its last
 * handler unsubscribes, so Contains and Count reflect only types that still have handlers.
 */
using System;
using System.Collections.Generic;

namespace Zaltanix.Messaging
{
    public class MessageBus : IMessageBus, IDisposable
    {
        private Dictionary<Type, Action<IMessageBusEvent>> handlers;

        public MessageBus()
        {
            handlers = new Dictionary<Type, Action<IMessageBusEvent>>();
        }

        public void ClearAll()
        {
            handlers.Clear();
        }

        /// <summary>
        /// T serves only as the key, and every handler takes IMessageBusEvent; subscribing the same
        /// delegate twice makes it run twice per Notify.
        /// </summary>
        public void Subscribe<T>(Action<IMessageBusEvent> handlerToAdd)
        {
            Action<IMessageBusEvent> actions;
            Type type = typeof(T);
            if (handlers.TryGetValue(type, out actions))
            {
                handlers[type] += handlerToAdd;
            } else
            {
                handlers.Add(type, handlerToAdd);
            }
        }

        public void UnSubscribe<T>(Action<IMessageBusEvent> handlerToRemove)
        {
            Action<IMessageBusEvent> actions;
            Type type = typeof(T);
            if (handlers.TryGetValue(type, out actions))
            {
                // Removing a delegate that was never added leaves the entry unchanged; removing
                // the last one yields null, and the key is then deleted.
                handlers[type] -= handlerToRemove;
                if (handlers[type] == null)
                {
                    handlers.Remove(type);
                }
            }
        }

        public bool Contains<T>()
        {
            return handlers.ContainsKey(typeof(T));
        }

        public void Notify<T>(IMessageBusEvent data)
        {
            Action<IMessageBusEvent> handlersToInvoke;

            var type = typeof(T);

            if (handlers.TryGetValue(type, out handlersToInvoke))
            {
                // The invocation list is snapshotted, so handlers that subscribe or unsubscribe
                // during dispatch do not change this pass.
                var handlersList = handlersToInvoke.GetInvocationList();
                for (int i = 0; i < handlersList.Length; ++i)
                {
                    // A handler that throws is unsubscribed from T and the remaining handlers
                    // still run, so a failing handler is dropped without the error being reported.
                    try
                    {
                        handlersList[i].DynamicInvoke(data);
                    }catch(Exception error)
                    {
                        UnSubscribe<T>((Action<IMessageBusEvent>)handlersList[i]);
                    }
                }
            }
        }

        public int Count()
        {
            return handlers.Count;
        }

        public void Clear()
        {
            handlers.Clear();
        }

        /// <summary>
        /// Sets handlers to null, so the bus must not be used after Dispose.
        /// </summary>
        public void Dispose()
        {
            handlers.Clear();
            handlers = null;
        }
    }
}
