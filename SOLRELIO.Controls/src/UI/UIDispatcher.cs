using System;
using System.Threading;
using System.Windows.Threading;
using SOLRELIO.Client;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Passes a subscription's values, and the callbacks of reads and writes (Invoke), to the thread
    /// that created the dispatcher (a screen's, which may touch its controls only on its own thread):
    /// the subscription reads on its own thread and DeviceSubscriptionEvent is raised through that
    /// thread's WPF dispatcher. Made on a thread with no dispatcher, the event is raised and the
    /// callback run on the calling thread.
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

        /// <summary>
        /// Runs the action on the dispatcher's thread: at once when called there, else queued to it.
        /// </summary>
        public void Invoke(Action action)
        {
            if (_Dispatcher == null || _Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }

        private void SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            DeviceSubscriptionEventDelegate handler = DeviceSubscriptionEvent;
            if (handler != null)
            {
                Invoke(() => handler(sender, eventArgs));
            }
        }
    }
}
