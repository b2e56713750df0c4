using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using NLog;
using System;
using System.Collections.Generic;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Config Change Manager to read and update the feature items and trigger related event.
    /// </summary>
    public abstract class ConfigChangeManager : IConfigChangeManager
    {
        /// <summary>
        /// ConfigParam Name and Param List which inludes ChangeCounter as well as Parameter to refresh
        /// </summary>
        private Dictionary<string, ItemCollection> _ConfigParamMap;
        /// <summary>
        /// Feature Param List including name and value
        /// </summary>
        private List<string> _FeatureParamList;
        /// <summary>
        /// Reference to the Device
        /// </summary>
        private IDevice _Device;
        /// <summary>
        /// ChangeCounter param value maintained in this Map
        /// </summary>
        private Dictionary<string, int> _ChangeCounterMap;
        /// <summary>
        /// ChangeCounter values held before the last detected change, restored if the refresh read fails
        /// </summary>
        private Dictionary<string, int> _RollbackCounterMap = new Dictionary<string, int>();
        /// <summary>
        /// ConfigChangeMonitor Subscription
        /// </summary>
        private IDeviceDataSubscription _ConfigChangeSubscription;
        /// <summary>
        /// Monitor Interval in seconds
        /// </summary>
        private int _MonitorInterval = 6;//Seconds

        /// <summary>
        /// Logger instance for logging
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the Configuration Parameter List including ChageCounter and Param to update
        /// </summary>
        /// <returns></returns>
        public abstract Dictionary<string, ItemCollection> GetConfigParameterList();

        /// <summary>
        /// Returns the Feature Parameter List
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetFeatureParameterList();

        /// <summary>
        /// Setting up the device, logger and monitor interval value.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="monitorInterval"></param>
        /// <param name="logger"></param>
        public ConfigChangeManager(IDevice device, int monitorInterval, Logger logger)
        {
            this._Device = device;
            this._Log = logger;
            this._MonitorInterval = monitorInterval;
            this._ChangeCounterMap = new Dictionary<string, int>();
            // The handler is attached before any subscription exists; until Initialize creates
            // one, online state changes are ignored.
            this._Device.OnlineStateChangedEvent += Device_OnlineStateChanged;
        }

        /// <summary>
        /// Starts or stops the monitor process based upon the device online state event
        /// </summary>
        /// <param name="state"></param>
        private void Device_OnlineStateChanged(bool state)
        {
            // Going offline deactivates polling and cancels pending requests for the session;
            // going online reactivates it and clears UpdatedOnce.
            if(_ConfigChangeSubscription == null)
            {
                return;
            }
            if(state == false)
            {
                _Log.Debug("_Device_OnlineStateChanged : Offline");
                _ConfigChangeSubscription.Unsubscribe();
            }
            else
            {
                _Log.Debug("_Device_OnlineStateChanged : Online");
                _ConfigChangeSubscription.Subscribe();
            }
        }

        /// <summary>
        /// Starts the monitor process
        /// </summary>
        public void Initialize()
        {
            // Calling this more than once builds and registers another subscription without
            // removing the previous one.
            StartConfigChangeMonitor();
        }

        /// <summary>
        /// Configuration Change event
        /// </summary>
        public event ConfigurationChangeEventDelegate ConfigurtionChangeEvent;

        /// <summary>
        /// Starts monitoring the Configuratin ChangeCounter parameters at the given monitor interval
        /// </summary>
        private void StartConfigChangeMonitor()
        {
            //Get the mofified param list to update
            _ConfigParamMap = GetConfigParameterList();
            //Get the feature param list to also update, which should not include monitored param
            _FeatureParamList = GetFeatureParameterList();

            // A null configuration map means nothing is monitored; the feature list may be null,
            // and feature refresh is then skipped.
            if (_ConfigParamMap == null || _Device == null)
            {
                return;
            }

            _Log.Debug("ConfigChangeManager :: StartConfigChangeMonitor");

            // The GUID suffix gives every manager instance a distinct subscription name.
            _ConfigChangeSubscription = new DeviceDataIntervalSubscription("ConfigChangeSubscription" + Guid.NewGuid().ToString(), _Device);
            foreach (string changeCounter in _ConfigParamMap.Keys)
            {
                if (!_ConfigChangeSubscription.ContainsItem(changeCounter))
                {
                    _ConfigChangeSubscription.AddItem(new SOLRELIO.Data.Item(changeCounter));
                }
            }

            // A map with no keys leaves _ConfigChangeSubscription created but not subscribed, so
            // later online events still toggle it.
            if (_ConfigChangeSubscription.GetItems().Count <= 0)
            {
                _Log.Warn("ConfigChangeManager :: Subscription item list is empty.");
                return;
            }

            // PublishingInterval is read as seconds by IsExpired; the default monitor interval is
            // 6.
            _ConfigChangeSubscription.PublishingInterval = _MonitorInterval;
            _ConfigChangeSubscription.isUpdateOnce = false;
            _ConfigChangeSubscription.DeviceSubscriptionEvent += ConfigChangeSubscription_DeviceSubscriptionEvent;
            _Device.AddSubscription(_ConfigChangeSubscription);
            _ConfigChangeSubscription.Subscribe();
            _Log.Debug("ConfigChangeManager :: _ConfigChangeSubscription started subscribe");
        }

        /// <summary>
        /// Parameter Values are recived from the device program and will check for the change
        /// in the ChangeCounter values and update the items which are assoicated with it 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ConfigChangeSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (_Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }
            _Log.Debug("ConfigChangeManager :: ConfigChangeSubscription_DeviceSubscriptionEvent : Got Response for Changecounter Parameters");
            // The first response only records baselines, so a change made before that first poll
            // is never reported.
            if (_ChangeCounterMap.Count == 0)
            {
                //This is the first time the ChangeCounter subscription event is recieved.
                //So initialize the Counter Map with the values read.
                _Log.Warn("ConfigChangeManager :: ConfigChangeSubscription_DeviceSubscriptionEvent : First time, Initialize the ChangeCounterMap.");
                foreach (ItemValueResult counterVariable in eventArgs.Response.ResultCollection)
                {
                    // A counter whose first read returned null is not recorded here; it is added
                    // in the else branch when it first has a value.
                    if (counterVariable.Value != null)
                    {
                        // Convert.ToInt32 throws on a value that cannot be converted, and the
                        // exception leaves this handler.
                        int counterValue = Convert.ToInt32(counterVariable.Value);
                        _ChangeCounterMap.Add(counterVariable.Name, counterValue);
                        _Log.Warn("ConfigChangeManager :: Monitoring Item : " + counterVariable.Name + " Value : " + counterVariable.Value);
                    }
                }
            }
            else
            {
                ItemCollection ConfigParamCollection = new ItemCollection();
                foreach (ItemValueResult counterVariable in eventArgs.Response.ResultCollection)
                {
                    if (counterVariable.Value != null)
                    {
                        int previousCounterValue = 0;
                        // A counter seen for the first time is compared against 0, so any nonzero
                        // first value counts as a change and its items are refreshed.
                        if (_ChangeCounterMap.ContainsKey(counterVariable.Name))
                        {
                            previousCounterValue = _ChangeCounterMap[counterVariable.Name];
                        }
                        else
                        {
                            int counterValue = Convert.ToInt32(counterVariable.Value);
                            _ChangeCounterMap.Add(counterVariable.Name, counterValue);
                        }
                        int currentCounterValue = Convert.ToInt32(counterVariable.Value);
                        if (previousCounterValue != currentCounterValue)
                        {
                            //ChangeCounter is incremented, so lets gather all items dependent upon this counter value for reading and update.
                            _Log.Warn("ConfigChangeManager :: Change Detected for " + counterVariable.Name + " Prev Value : " + previousCounterValue + " Current Value = " + currentCounterValue);
                            _RollbackCounterMap[counterVariable.Name] = previousCounterValue;
                            previousCounterValue = currentCounterValue;
                            _ChangeCounterMap[counterVariable.Name] = currentCounterValue;
                            // Throws KeyNotFoundException if the device returns a counter name
                            // that is not a key of the configuration map.
                            ItemCollection paramItems = _ConfigParamMap[counterVariable.Name];
                            foreach (SOLRELIO.Data.Item configParam in paramItems)
                            {
                                // Several counters can share a parameter; each parameter is read
                                // only once per cycle.
                                if (!ConfigParamCollection.Contains(configParam.Name))
                                {
                                    ConfigParamCollection.Add(configParam);
                                }
                            }
                        }
                    }
                }

                if (ConfigParamCollection.Count > 0)
                {
                    //ChangeCounter changes are detected, lets read the items from the device and update the values.
                    if (_Device == null)
                        return;
                    _Log.Warn("ConfigChangeManager :: Refreshing Items : " + ConfigParamCollection.Count);
                    ReadConfigurationParameters(ConfigParamCollection);
                }
            }
        }

        /// <summary>
        /// Reads the configuration parameters and updates the variables and informs the client about the modified values.
        /// </summary>
        /// <param name="refreshItems"></param>
        private void ReadConfigurationParameters(ItemCollection refreshItems)
        {
            // Monitoring is paused during the refresh read so counter polls do not overlap it; it
            // is resumed in the callback.
            _ConfigChangeSubscription.Unsubscribe();
            _Log.Debug("ConfigChangeManager :: Unsubscribed _ConfigChangeSubscription");

            if (_Device == null)
            {
                // If the device is gone, the subscription stays unsubscribed.
                return;
            }

            // Priority 1 is set against the default of 2 in OperationContext.
            _Device.ReadAsync(new OperationContext() { Priority = 1 }, refreshItems, new DeviceReadCallback((readResponse) =>
            {
                if (_Device != null && readResponse != null && readResponse.ResultCollection != null)
                {
                    _Log.Warn("ConfigChangeManager :: ReadConfigurationParameters : Read Result Received");
                    //Compare with the Feature Item list and Update the Items and fire the change event.
                    List<FeatureItem> features = new List<FeatureItem>();

                    foreach (ItemValueResult result in readResponse.ResultCollection)
                    {
                        if (result == null || String.IsNullOrEmpty(result.Name))
                        {
                            continue;
                        }

                        // Only results named in the feature list update device features; the event
                        // below still carries every result read.
                        if (_FeatureParamList != null && _FeatureParamList.Count > 0 && _FeatureParamList.Contains(result.Name))
                        {
                            FeatureItem item = new FeatureItem();
                            item.Name = result.Name;
                            item.Value = result.Value;
                            features.Add(item);
                        }
                    }

                    if (_Device != null)
                    {
                        _Log.Debug("ConfigChangeManager :: Feature Related Item Count : " + features.Count);
                        if (features.Count > 0 && _Device.FeatureManager != null)
                        {
                            foreach (FeatureItem item in features)
                            {
                                _Device.FeatureManager.RefreshItem(item.Name, item.Value);
                            }
                            // The control is refreshed once after all feature items, and only when
                            // at least one feature value changed.
                            _Device.RefreshControl();
                        }

                        if (ConfigurtionChangeEvent != null)
                        {
                            _Log.Warn("ConfigChangeManager :: Triggering ConfigurtionChangeEvent.");
                            ConfigurationChangeEventArgs eventArgs = new ConfigurationChangeEventArgs(readResponse.ResultCollection, readResponse.DiagnosticInfoColleciton);
                            ConfigurtionChangeEvent.Invoke(this, eventArgs);
                        }
                    }
                }
                else
                {
                    // Restore the counters so the change is detected again on a later poll.
                    foreach (KeyValuePair<string, int> counter in _RollbackCounterMap)
                    {
                        _ChangeCounterMap[counter.Key] = counter.Value;
                    }
                }
                _RollbackCounterMap.Clear();
                // Resubscribe runs even for a null or failed response, so monitoring resumes; an
                // exception thrown above would skip it.
                _ConfigChangeSubscription.Subscribe();
                _Log.Debug("ConfigChangeManager :: Subscribed _ConfigChangeSubscription");
            }));
        }
    }
}
