/*
 * Message bus event carrying the result and error code of a failed login or registration call.
 */
using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    public struct LoginErrorEvent : IMessageBusEvent
    {
        public int result;
        public int errorCode;

        public LoginErrorEvent(int newResult, int newErrorCode)
        {
            result = newResult;
            errorCode = newErrorCode;
        }
    }
}
