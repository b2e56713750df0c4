using System;
using SOLRELIO.Network;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Raised by a subscription with the values it has read from the device.
    /// </summary>
    public class SubscriptionEvent : EventArgs
    {
        public SubscriptionEvent(ReadResponse response, IDevice device)
        {
            Response = response;
            Device = device;
        }

        public ReadResponse Response { get; private set; }

        public IDevice Device { get; private set; }
    }
}
