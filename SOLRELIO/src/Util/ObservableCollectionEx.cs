/*
 * Observable collection that raises CollectionChanged on each handler's own dispatcher thread.
 * Each subscribed handler whose target is a WPF DispatcherObject that the current thread cannot
 * access is run through its Dispatcher at DataBind priority. Every other handler is called
 * directly on the current thread.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace SOLRELIO.Util
{
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Overriding the event gives the class its own handler list, which OnCollectionChanged
        /// walks one handler at a time.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                var collectionChanged = CollectionChanged;
                if (collectionChanged != null)
                {
                    var handlers = collectionChanged.GetInvocationList();
                    foreach (NotifyCollectionChangedEventHandler handler in handlers)
                    {
                        var dispatcherObj = handler.Target as DispatcherObject;
                        if (dispatcherObj != null && !dispatcherObj.CheckAccess())
                        {
                            // Dispatcher.Invoke blocks until the handler has finished on its own
                            // thread, so handlers still run one after another, in subscription
                            // order.
                            dispatcherObj.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, new object[] { e });
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                }
            }

        }
    }
}
