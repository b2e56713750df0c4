/*
 * Adds a read step to DeviceDataSubscription. Execute reads every subscribed item once from the
 * device, pushes the results into the device's variables and then raises DeviceSubscriptionEvent
 * with the response. Nothing here repeats the read; IsExpired and PublishingInterval from the base
 * class tell a caller when Execute is due again.
 */
using System;
using System.Linq;

using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.Client
{
    public class DeviceDataIntervalSubscription : DeviceDataSubscription, IDeviceDataSubscription
    {
        private DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;

        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
        {
            add { this._DeviceSubscriptionEvent += value; }
            remove { this._DeviceSubscriptionEvent -= value; }
        }

        public DeviceDataIntervalSubscription(SOLRELIO.Network.IDevice device)
            : base(device)
        {
           
        }
        public DeviceDataIntervalSubscription(string name, SOLRELIO.Network.IDevice device)
            : base(name,device)
        {
            
        }
        public DeviceDataIntervalSubscription(string name, SOLRELIO.Network.IDevice device,string sessionID) : base(name, device)
        {
            _SessionID = sessionID;
        }
        

        #region IDeviceDataSubscription Members

        /// <summary>
        /// Returns at once when there are no items, when the subscription is inactive, or when no
        /// handler is attached. Otherwise it blocks, polling every 5 ms, until the asynchronous
        /// read completes, and only then stamps _lastReadTime, so the next interval counts from the
        /// end of the read.
        /// </summary>
        public void Execute()
        {
            if (this._ItemsToSubscribeCollection.Count < 1) return;
            if ((_IsActive == true) && (_DeviceSubscriptionEvent != null))
            {

                IAsyncResult result = this._Device.ReadAsync(new OperationContext(){Priority = this.Priority, SessionID = _SessionID }, this._ItemsToSubscribeCollection,
                    new DeviceReadCallback((ReadResponse response) =>
                    {
                        // State is checked again inside the callback because Unsubscribe or
                        // handler removal can happen while the read is in flight. A response
                        // without a result collection is dropped.
                        if ((_Device != null) && (response != null)
                        && (_IsActive == true) && (_DeviceSubscriptionEvent != null)
                        && (response.ResultCollection != null))
                        {
                            UpdatedOnce = true;
                            // Variables are updated before handlers run, so handlers see the new
                            // values on the device.
                            UpdateVariableCollection(response.ResultCollection);

                            SubscriptionEvent eventArgs = new SubscriptionEvent(response, this._Device);
                            _DeviceSubscriptionEvent.Invoke(this, eventArgs);
                        }
                    })
                );
                
                while (!result.IsCompleted)
                {
                    System.Threading.Thread.Sleep(5);
                }
                _lastReadTime = DateTime.Now;    
            }
        }

        #endregion
    }
}
