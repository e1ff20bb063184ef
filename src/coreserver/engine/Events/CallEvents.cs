/*
 * Events for the message bus that describe a server call's course: its start, a successful reply,
 * a reply the server marks as an error together with that code, and a failure on the client side
 * together with its exception. Each event keeps the call, and the last three also keep the raw
 * reply text.
 */
using System;
using zaltanix.coreserver.calls;
using Zaltanix.Messaging;

namespace Zaltanix.Server.Engine.Events
{
    public class CallStartedEvent : IMessageBusEvent
    {
        public readonly CallBase call;

        public CallStartedEvent(CallBase call)
        {
            this.call = call;
        }
    }

    public class CallSuccessEvent : IMessageBusEvent
    {
        public readonly CallBase call;
        public readonly string reply;

        public CallSuccessEvent(CallBase call, string reply)
        {
            this.call = call;
            this.reply = reply;
        }
    }

    public class CallServerErrorEvent : IMessageBusEvent
    {
        public readonly CallBase call;
        /// <summary>
        /// The server's own error code, as opposed to a client-side exception.
        /// </summary>
        public readonly int errorCode;
        public readonly string reply;

        public CallServerErrorEvent(CallBase call, int errorCode, string reply)
        {
            this.call = call;
            this.errorCode = errorCode;
            this.reply = reply;
        }
    }

    public class CallClientErrorEvent : IMessageBusEvent
    {
        public readonly CallBase call;
        public readonly Exception exception;
        /// <summary>
        /// The raw text that was received when the failure happened.
        /// </summary>
        public readonly string reply;

        public CallClientErrorEvent(CallBase call, Exception exception, string reply)
        {
            this.call = call;
            this.exception = exception;
            this.reply = reply;
        }
    }
}
