/*
 * Holds the item list, active flag, priority and timing shared by device subscriptions; subclasses
 * such as DeviceDataIntervalSubscription perform the reads. Subscribe and Unsubscribe flip the
 * active flag, and Unsubscribe also asks the device to cancel requests tagged with this
 * subscription's session ID. IsExpired compares the time of the last read with PublishingInterval
 * to tell whether a new read is due.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.Client
{
    public class DeviceDataSubscription
    {
        /// <summary>
        /// Replaced by a new GUID in the constructor; the subclass constructor that takes a session
        /// ID overwrites it again. Unsubscribe cancels requests by this value.
        /// </summary>
        protected System.String _SessionID=System.Guid.Empty.ToString();
        /// <summary>
        /// MinValue makes IsExpired true before the first read.
        /// </summary>
        protected DateTime _lastReadTime=DateTime.MinValue;
        protected SOLRELIO.Network.IDevice _Device;
        protected bool _IsActive;
        protected ItemCollection _ItemsToSubscribeCollection=new ItemCollection();
        public bool UpdatedOnce { get; set; }
        /// <summary>
        /// Each named result gets a variable, created on demand if needed, which is updated and
        /// told to fire its change notification. Null or unnamed results are skipped.
        /// </summary>
        protected void UpdateVariableCollection(SOLRELIO.Data.ItemValueResultCollection resultCollection)
        {
            foreach (SOLRELIO.Data.ItemValueResult itemResult in resultCollection)
            {
                if ((itemResult != null) && (string.IsNullOrEmpty(itemResult.Name) == false))
                {
                    IVariable variable = _Device.GetOrCreateVariable(itemResult.Name);
                    if (variable != null)
                    {
                        variable.UpdateValue(itemResult);
                        variable.FireValueChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Default priority 4, which the subclass passes into each read's OperationContext.
        /// </summary>
        private int _SubscriptionPriority = 4;

        public DeviceDataSubscription(SOLRELIO.Network.IDevice device) 
        {
            this.Name = System.Guid.NewGuid().ToString();
            _SessionID = System.Guid.NewGuid().ToString();
            this._Device = device;
            this.isUpdateOnce = false;
            this.UpdatedOnce = false;
            // Default interval of 10 seconds.
            PublishingInterval = 10;
        }
        public DeviceDataSubscription(string name, SOLRELIO.Network.IDevice device)
            : this(device)
        {
            this.Name = name;
        }


       
        public string Name { get; protected set; }
        /// <summary>
        /// Publishing interval in seconds.
        /// </summary>
        public int PublishingInterval { get; set; }
        public int Priority
        {
            get { return _SubscriptionPriority; }
            set { _SubscriptionPriority = value; }
        }
        /// <summary>
        /// If true only updater once else always update based on publishing interval.
        /// </summary>
        public bool isUpdateOnce { get; set; }
        public bool IsActive
        {
            get { return this._IsActive; }
        }
        /// <summary>
        /// A name already present is not added again, so the first item with a given name is kept.
        /// </summary>
        public void AddItem(SOLRELIO.Data.Item item)
        {
            if (!this.ContainsItem(item.Name))
            {
                this._ItemsToSubscribeCollection.Add(item);
            }            
        }
        /// <summary>
        /// Lists item names, each followed by ';', for example "A;B;". It is declared without
        /// override, so a caller holding the object as object gets the default ToString instead.
        /// </summary>
        public string ToString()
        {
            string items=string.Empty;
            if(this._ItemsToSubscribeCollection != null)
            {
                foreach(Item it in this._ItemsToSubscribeCollection)
                {
                    items += it.Name +";";
                }
            }
            return items;
        }
        public void AddItems(ItemCollection items)
        {
            foreach (SOLRELIO.Data.Item item in items)
            {
                AddItem(item);
            }
        }

        public bool ContainsItem(string itemName)
        {
            return _ItemsToSubscribeCollection.Contains(itemName);
        }

        public void RemoveItem(string itemName)
        {
            if (this.ContainsItem(itemName))
                this._ItemsToSubscribeCollection.Remove(itemName);
        }

        public void RemoveAllItems()
        {
            _ItemsToSubscribeCollection.Clear();
        }

        /// <summary>
        /// Also clears UpdatedOnce, so a reactivated subscription reports as not yet updated.
        /// </summary>
        public void Subscribe()
        {
            this._IsActive = true;
            this.UpdatedOnce = false;
        }

        public void Unsubscribe()
        {
            this._IsActive = false;
            this._Device.CancelRequests(this._SessionID);
        }

        /// <summary>
        /// Due once PublishingInterval seconds have passed since the last read: with the last read
        /// at t and an interval of 10, this turns true at t+10 s. It uses local time, so a clock
        /// change shifts the result.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                DateTime lastReadWithInterval = this._lastReadTime.AddSeconds(this.PublishingInterval);
                if (lastReadWithInterval.Ticks <= DateTime.Now.Ticks)
                {
                    return true;
                }
                return false;  
            }
           
        }
        /// <summary>
        /// Returns the internal collection itself, so changes made through it change the
        /// subscription.
        /// </summary>
        public ItemCollection GetItems()
        {
            return this._ItemsToSubscribeCollection;
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes only the item collection; the active flag and any registration with a device
        /// are left as they are.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose Method to provide a way to clean up any non-diposable objects
        /// </summary>
        /// <param name="disposable"></param>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable==true)
            {
                if (this._ItemsToSubscribeCollection != null)
                {
                    this._ItemsToSubscribeCollection.Dispose();
                }
            }
        }

        #endregion
    }
}
