using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    /// <summary>
    /// Bus event of a login or register that succeeded.
    /// </summary>
    public struct LoginOkEvent : IMessageBusEvent
    {
    }
}
