/*
 * Each Execute call reads all subscribed items from the device in one synchronous call and
 * compares every result with a per-name cache kept across calls. It gathers the differing results
 * into one collection and raises DeviceSubscriptionEvent once, with the read's status and
 * diagnostics. Nothing is read unless the subscription has items, is active and has a listener.
 * Dispose releases the cache before the base disposal runs.
 */
using System;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Reads synchronously and publishes only items that are new or whose value changed since the
    /// previous read.
    /// </summary>
    public class DeviceDataChangeSubscription : DeviceDataSubscription, IDeviceDataSubscription
    {
        /// <summary>
        /// Holds the last value seen for each item name, keyed by Name. It lives across Execute
        /// calls so that each poll is compared with the one before it.
        /// </summary>
        private ItemValueResultCollection _CurrentValueResultCollection = new ItemValueResultCollection();

        private DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;

        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
        {
            add { this._DeviceSubscriptionEvent += value; }
            remove { this._DeviceSubscriptionEvent -= value; }
        }


        public DeviceDataChangeSubscription(SOLRELIO.Network.IDevice device)
            : base(device)
        {
            this.PublishingInterval = 10;
        }
        public DeviceDataChangeSubscription(string name, SOLRELIO.Network.IDevice device)
            : base(name, device)
        {
            this.PublishingInterval = 10;
        }


        #region IDeviceDataSubscription Members

        public void Execute()
        {
            // When the early exits below skip the read, the cache is not touched. The next poll
            // then compares against the last values that were actually read.
            if (this._ItemsToSubscribeCollection.Count < 1) return;
            if ((_IsActive == true) && (_DeviceSubscriptionEvent != null))
            {
                SOLRELIO.Common.StatusCode status;
                SOLRELIO.Common.DiagnosticInfoCollection diagnostics=null;
                ItemValueResultCollection results=null;
                // The read uses a new default OperationContext, so this subscription's priority
                // and session ID are not passed on.
                status = this._Device.Read(new OperationContext(),this._ItemsToSubscribeCollection, out results,out diagnostics);
                // The read time is recorded even when the read returns no results.
                this._lastReadTime = DateTime.Now;
                // With null results, UpdatedOnce keeps its old value and no event is raised. The
                // status from the read is dropped.
                if (results != null)
                {
                    UpdatedOnce = true;
                    // Only changed results go in here. For example, if the previous poll gave A=1,
                    // B=3 and this one gives A=1, B=2, only B is published.
                    ItemValueResultCollection itemGreaterThanRate = new ItemValueResultCollection();
                    foreach (SOLRELIO.Data.ItemValueResult itemResult in results)
                    {
                        bool fireEvent = false;
                        
                        // An item seen for the first time is always reported.
                        if (!_CurrentValueResultCollection.Contains(itemResult.Name))
                        {
                            _CurrentValueResultCollection.Add(itemResult);
                            fireEvent = true;
                        }
                        object currentVal = _CurrentValueResultCollection[itemResult.Name].Value;
                        // The cached value is compared with Equals, which also takes a null value.
                        if (!object.Equals(currentVal, itemResult.Value))
                        {
                            fireEvent = true;
                        }
                        
                        if (fireEvent)
                        {
                            itemGreaterThanRate.Add(itemResult);
                        }
                        // This assignment updates only the local variable. The cache update
                        // happens below.
                        currentVal = itemResult.Value;
                    
                        // This is always true after the Add above, so the cache ends each pass
                        // holding the newest value for every item read.
                        if (_CurrentValueResultCollection.Contains(itemResult.Name))
                        {
                            _CurrentValueResultCollection[itemResult.Name].Value = itemResult.Value;
                        }
                    }
                    // Raises one event per poll that carries all the changed items. A poll with no
                    // changes raises nothing.
                    if (itemGreaterThanRate.Count > 0)
                    {
                        ReadResponse res = new ReadResponse(status, itemGreaterThanRate, diagnostics);
                        SubscriptionEvent eventArgs = new SubscriptionEvent(res, this._Device);
                        _DeviceSubscriptionEvent.Invoke(this, eventArgs);
                    }
                }
            }
        }

        #endregion
        protected override void Dispose(bool disposable)
        {
            if(disposable==true)
            {
                if (this._CurrentValueResultCollection != null)
                {
                    this._CurrentValueResultCollection.Dispose();
                    this._CurrentValueResultCollection = null;
                }
            }
            base.Dispose(disposable);
        }
    }
}
