/*
 * Watches a set of integer change-counter parameters on a device and raises
 * DeviceConfigurtionChanged when one differs from its last accepted value. Initialize asks the
 * subclass for the parameter names, builds a repeating interval subscription for them and hands it
 * to the device. The device's online and offline events then switch that subscription on and off.
 * Each reading reaches the subscription callback, which keeps the last accepted value per name in
 * _ChangeCounterMap. That map can be exported and restored as serialized text, so a later instance
 * compares against saved values instead of starting from new baselines.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Data;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Linq;


namespace SOLRELIO.Client
{
    public abstract class ConfigChangeManager : IConfigChangeManager, IDisposable
    {

        protected event DeviceConfigurationChangeEventDelegate _OnDeviceConfigurtionChanged;
        /// <summary>
        /// Handlers return bool. Returning true accepts the new counter value; otherwise the old
        /// value stays in place and the change is reported again on the next reading.
        /// </summary>
        public event DeviceConfigurationChangeEventDelegate DeviceConfigurtionChanged
        {
            add { this._OnDeviceConfigurtionChanged += value; }
            remove { this._OnDeviceConfigurtionChanged -= value; }
        }
        private List<string> _ConfigParamMap;
        private List<string> _FeatureParamList;
        private SOLRELIO.Network.IDevice _Device;
        /// <summary>
        /// One entry per parameter name holding its last accepted value, filled by the first
        /// reading of each counter or by SetChangeCounterConfigurationData.
        /// </summary>
        private List<ConfigCounterParameter> _ChangeCounterMap;
        private IDeviceDataSubscription _ConfigChangeSubscription;
        //the monitor interval is in seconds
        private int _MonitorInterval = 6;
        private SOLRELIO.Util.ILogger _Log;
        /// <summary>
        /// The online-state handler is attached here, but it does nothing until Initialize has
        /// created the subscription.
        /// </summary>
        public ConfigChangeManager(SOLRELIO.Network.IDevice device, int monitorInterval, Util.ILogger logger)
        {
            this._Device = device;
            this._Log = logger;
            this._MonitorInterval = monitorInterval;
            this._ChangeCounterMap = new List<ConfigCounterParameter>();
            this._Device.OnlineStateChangedEvent += new Network.OnlineStateChangeEventDelegate(_Device_OnlineStateChanged);

        }
        /// <summary>
        /// Post Online , Start Monitoring the Change Counter Parameters. This starts the _ConfigChangeSubscription.
        /// </summary>
        /// <param name="state"></param>
       private void _Device_OnlineStateChanged(bool state)
        {
            // The subscription is null before Initialize, after Dispose, and when the subclass
            // returned no parameter list, so state changes are ignored in those cases.
            if(_ConfigChangeSubscription ==null)
            {
                return;
            }
            //De-Register the Notifications as the Device Went Offline.
            if (state == false)
            {
                this._Log.Debug("_Device_OnlineStateChanged : Offline");
                this._ConfigChangeSubscription.Unsubscribe();
                return;
            }
            //if the Device is Online, Start the Process of Detecting the Device for a Change.
            this._Log.Debug("_Device_OnlineStateChanged : Online");
            // Going offline does not clear _ChangeCounterMap. The first reading after coming back
            // online is therefore compared with the stored value, and a counter that changed while
            // offline is still reported.
            this._ConfigChangeSubscription.Subscribe();

        }
     
        #region Implementation
       /// <summary>
        /// Init Phase. Subscribe to the Configuration Change Counter Parameters passed to this Class by ther IMplementers. Detect online Event from Device for start monitoring change counter.
       /// </summary>
        ///
       public void Initialize()
       {
           // No monitoring happens until this runs. Calling it again builds and registers another
           // subscription and replaces the field that referred to the first.
           StartConfigChangeMonitor();
       }


        /// <summary>
        /// Abstract Method
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetConfigParameterList();


        /// <summary>
        /// Start Monitoring the getconfiglist counter parameter for a change. Configuration change manager would be instantiated by any class which inherits this class. 
        /// the Class which implements this class needs to create its own subscription and pass it to this Clss.
        /// </summary>
        private void StartConfigChangeMonitor()
        {
            // The parameter names are read only here; the subscription's items are not rebuilt
            // later.
            this._ConfigParamMap = this.GetConfigParameterList();
            if (this._ConfigParamMap == null || _Device == null)
            {
                return;
            }
            this._Log.Debug("ConfigChangeManager :: StartConfigChangeMonitor");
            //Add Subscription
            this._ConfigChangeSubscription = new DeviceDataIntervalSubscription("ConfigChangeSubscription" + System.Guid.NewGuid().ToString(), _Device);
            foreach (string cParam in _ConfigParamMap)
            {
                // A name listed more than once is added only once.
                if (this._ConfigChangeSubscription.ContainsItem(cParam) == false)
                    this._ConfigChangeSubscription.AddItem(new SOLRELIO.Data.Item(cParam));
            }
            // With no items the subscription is created but never handed to the device, and later
            // online and offline events still switch it on and off.
            if (this._ConfigChangeSubscription.GetItems().Count > 0)
            {
                this._ConfigChangeSubscription.PublishingInterval = this._MonitorInterval;
                // isUpdateOnce false keeps the subscription reading on every interval rather than
                // once.
                this._ConfigChangeSubscription.isUpdateOnce = false;
                //Start Subscibing for Change Counter
                _ConfigChangeSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ConfigChangeSubscription_DeviceSubscriptionEvent);
                this._Device.AddSubscription(this._ConfigChangeSubscription);
                _ConfigChangeSubscription.Subscribe();
                this._Log.Debug("ConfigChangeManager :: _ConfigChangeSubscription started subscribe");

            }
            else
            {
                _Log.Warning("ConfigChangeManager :: Subscription item list is empty.");
            }
        }

        /// <summary>
        /// Method to Subscribe To the _ConfigChangeSubscription Event. Here we Compare the Current Value of the getconfiglist counter with its previous value to determine change.
        /// </summary>
        /// <param name="eventArgs"></param>
        /// <param name="sender"></param>
        void ConfigChangeSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (_Device != null && eventArgs != null )
            {
                if (eventArgs != null)
                {
                    if (eventArgs.Response != null && eventArgs.Response.ResultCollection != null)
                    {
                        foreach (ItemValueResult itemResult in eventArgs.Response.ResultCollection)
                        {
                            if (itemResult != null && itemResult.Value != null)
                            {
                                int cValue = -1;
                                // Readings that are not integers are skipped and never enter the
                                // map.
                                if (Int32.TryParse(itemResult.Value.ToString(), out cValue))
                                {
                                    var valueContainer = this._ChangeCounterMap.Where(C => C.Name == itemResult.Name).FirstOrDefault();
                                    // The first reading of a name only records a baseline and
                                    // raises no event.
                                    if (valueContainer == null)
                                    {
                                        valueContainer = new ConfigCounterParameter() { Name = itemResult.Name, Value = cValue };
                                        this._ChangeCounterMap.Add(valueContainer);
                                    }
                                    else
                                    {
                                        // Example: with 5 stored, a reading of 6 raises the event.
                                        // If the handlers report true, 6 is stored and further
                                        // readings of 6 are quiet; otherwise 5 is kept and every
                                        // reading of 6 raises the event again.
                                        int prev = valueContainer.Value;
                                        if (prev != cValue)
                                        {
                                            bool handled=false;
                                            _Log.Warning("ConfigChangeManager :: Change Detected for " + itemResult.Name + " Prev Value : " + prev.ToString() + " Current Value = " + cValue);
                                            // With no handler attached, the change is treated as
                                            // not handled. With several handlers, only the last
                                            // handler's return value decides the outcome.
                                            var handler = _OnDeviceConfigurtionChanged;
                                            handled = handler != null && handler.Invoke();
                                            if (handled)
                                            {
                                                valueContainer.Value = cValue;
                                            }
                                        }
                                    }

                                }
                                

                            }
                        }
                    }
                }
            }
        }
       
        #endregion


        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Stops reads, detaches the reading handler and drops the counter map. Later online events
        /// return early because the subscription field is null.
        /// </summary>
        protected void Dispose(bool disposable)
        {
            if(disposable==true)
            {
                //deregester subscribe
                if(this._ConfigChangeSubscription !=null)
                {                 
                     this._ConfigChangeSubscription.Unsubscribe();;                    
                     this._ConfigChangeSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(ConfigChangeSubscription_DeviceSubscriptionEvent);
                     this._ConfigChangeSubscription = null;
                }
                if (this._ChangeCounterMap != null)
                {
                    this._ChangeCounterMap.Clear();
                    this._ChangeCounterMap = null;
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns the counter map serialized by Serializer, or an empty string once Dispose has
        /// cleared the map.
        /// </summary>
        public string GetChangeCounterConfigurationData()
        {
            string data = string.Empty;
            if(this._ChangeCounterMap != null)            
                data = SOLRELIO.Util.Serializer<List<ConfigCounterParameter>>.Serialize(this._ChangeCounterMap);
            
            return data;            
        }
        /// <summary>
        /// Merges saved counters: names already present take the saved value, unknown names are
        /// added, and entries missing from the data stay as they are. Null or empty data changes
        /// nothing. Restored values act as baselines, so the first reading of a restored name is
        /// compared rather than just recorded.
        /// </summary>
        public void SetChangeCounterConfigurationData(string data)
        {
            if(!string.IsNullOrEmpty(data)==true)
            {
                List<ConfigCounterParameter> ccpList = SOLRELIO.Util.Serializer<List<ConfigCounterParameter>>.Deserialize(data);
                if (ccpList != null)
                {
                    foreach (ConfigCounterParameter ccp in ccpList)
                    {
                        if(ccp!=null)                    
                        {
                            var valueContainer = this._ChangeCounterMap.Where(C => C.Name == ccp.Name).FirstOrDefault();
                            if (valueContainer == null)
                            {
                                this._ChangeCounterMap.Add(ccp);
                            }
                            else
                            {
                                valueContainer.Value = ccp.Value;
                            }
                        }
                        
                    }

                }
            }
        }

    }

}
