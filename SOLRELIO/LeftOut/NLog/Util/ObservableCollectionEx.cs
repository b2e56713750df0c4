using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

using System.Linq;

namespace SOLRELIO.Util
{
    // This class inherits from the ObservableCollection generic and
    // raises change notifications on each subscriber's dispatcher thread.

    // An observable collection class with support for
    // DispatcherObjects like treeviewitems.

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        #region INotifyCollectionChanged Members

        /// <summary>
        /// Overrides the event, so only handlers added to this collection get the dispatcher
        /// routing.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler
            CollectionChanged;
        //Invoke CollectionChanged whenever there is something
        //that calls this method
        protected override void OnCollectionChanged(
            NotifyCollectionChangedEventArgs e)
        {
            // While this block runs, changing the collection from a handler throws.
            using (BlockReentrancy())
            {
                // Walk thru invocation list.

                NotifyCollectionChangedEventHandler eventHandler
                    = CollectionChanged;

                if (eventHandler == null) return;
                Delegate[] delegates = eventHandler.GetInvocationList();

                // Walk thru invocation list.
                foreach (NotifyCollectionChangedEventHandler handler
                    in delegates)
                {
                    // If the subscriber is a DispatcherObject and different thread.
                    DispatcherObject dispatcherObject
                        = handler.Target as DispatcherObject;

                    // If Subscriber's thread is not current thread.
                    if (dispatcherObject != null &&
                        dispatcherObject.CheckAccess() == false)
                    {
                        // Invoke handler in the target dispatcher's thread.
                        dispatcherObject.Dispatcher.Invoke(
                            DispatcherPriority.DataBind, handler,
                            this, e);
                    }
                    else // Execute handler as is.
                    {
                        handler(this, e);
                    }
                }
            }
        }
        #endregion
    }
}
