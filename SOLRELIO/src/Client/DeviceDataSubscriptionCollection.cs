/*
 * Keyed collection of a device's subscriptions, looked up by name, that empties itself on Dispose.
 */
using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.Client
{
    /// <summary>
    /// The subscriptions of a device, keyed by subscription name.
    /// </summary>
    public class DeviceDataSubscriptionCollection : KeyedCollection<string, IDeviceDataSubscription>, IDisposable
    {
        protected override string GetKeyForItem(IDeviceDataSubscription subscription)
        {
            // The key is the subscription's Name, so adding a second subscription with the same
            // name throws ArgumentException.
            return subscription.Name;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only removes the items; the subscriptions themselves are not disposed here.
                this.ClearItems();
            }
        }

        #endregion
    }
}
