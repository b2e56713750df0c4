using System;
using SOLRELIO.Network;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Raised by a subscription with the values it has read from the device.
    /// </summary>
    public class SubscriptionEvent : ResultValueItemsEventArgs
    {
        public SubscriptionEvent(ReadResponse response, IDevice device)
            : base(response)
        {
            Device = device;
        }

        public IDevice Device { get; private set; }
    }
}
