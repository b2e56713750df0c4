using System.Threading;
using System.Windows.Threading;
using SOLRELIO.Client;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Passes a subscription's values to the thread that created the dispatcher (a screen's, which
    /// may touch its controls only on its own thread): the subscription reads on its own thread and
    /// DeviceSubscriptionEvent is raised through that thread's WPF dispatcher. Made on a thread with
    /// no dispatcher, the event is raised on the subscription's thread.
    /// </summary>
    public class UIDispatcher
    {
        private readonly Dispatcher _Dispatcher;

        public UIDispatcher(IDeviceDataSubscription subscription)
        {
            _Dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (subscription != null)
            {
                subscription.DeviceSubscriptionEvent += SubscriptionEvent;
            }
        }

        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent;

        private void SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            DeviceSubscriptionEventDelegate handler = DeviceSubscriptionEvent;
            if (handler == null)
            {
                return;
            }
            if (_Dispatcher == null || _Dispatcher.CheckAccess())
            {
                handler(sender, eventArgs);
            }
            else
            {
                _Dispatcher.BeginInvoke(handler, sender, eventArgs);
            }
        }
    }
}
