/*
 * Tracks which output type is assigned to the device's channel B and answers whether a named
 * channel feature matches that assignment. The constructor maps each feature name to the channel
 * parameter it depends on and to the integer code that parameter must hold. InitializeFeature
 * reads the configured channel parameters once at low priority. Its callback stores the results,
 * marks the feature initialized, raises the change notification and subscribes to later value
 * changes. Both the initial read and each change go through UpdateChannelValues, which fills the
 * actual-value table that IsFeatureEnabled compares against.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Represents the channel assignment feature handler
    /// Indicates whether a particular channel is configured for a feature
    /// </summary>
    public class ChannelAssignmentFeature : FeatureBase, IFeature, IDisposable
    {

         /// <summary>
         /// This nested delegate is unused; the read below names SOLRELIO.Client.DeviceReadCallback
         /// in full so that it does not resolve to this one.
         /// </summary>
         public delegate void DeviceReadCallback(StatusCode statusCode, ItemValueResultCollection results, DiagnosticInfoCollection diagnosticInfoColleciton);

         #region Fields
        private const int CACHE_SECS = 60;
         /// <summary>
         /// Channel parameters that are read and watched; UpdateChannelValues records a result only
         /// if its name appears in this list.
         /// </summary>
         private string[] Channels = new string[] { "OutputChannelBTypeAssignment" };
         /// <summary>
         /// Feature name to the channel parameter whose value decides that feature.
         /// </summary>
         private Dictionary<string, string> _ChannelFeatureDic = new Dictionary<string, string>();
         /// <summary>
         /// Feature name to the code the channel parameter must equal for that feature to count as
         /// enabled.
         /// </summary>
         private Dictionary<string, int> _ChannelValueDic = new Dictionary<string, int>();
        /// <summary>
        /// Last known integer value of each channel parameter. An entry exists only after a read or
        /// change has delivered a convertible value; until then IsFeatureEnabled returns false.
        /// </summary>
        private Dictionary<string, int> _ChannelActualValueDic = new Dictionary<string, int>();
        #endregion

        #region Constructor
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name">Feature name</param>
        /// <param name="value">Feature value</param>
        /// <param name="device">Device</param>
        /// <param name="logger">Logger</param>
        public ChannelAssignmentFeature(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {
            _ChannelFeatureDic.Add("ChannelBDiscreteOutput", "OutputChannelBTypeAssignment");            
            _ChannelFeatureDic.Add("ChannelBSecondaryOutput", "OutputChannelBTypeAssignment");
             // Both features share one parameter, so at most one is enabled at a time: a value of
             // 4 enables only ChannelBDiscreteOutput, 3 enables only ChannelBSecondaryOutput, and
             // any other value enables neither.
             _ChannelValueDic.Add("ChannelBDiscreteOutput", 4);            
            _ChannelValueDic.Add("ChannelBSecondaryOutput", 3);
            

        }
        #endregion

        #region Public methods
        /// <summary>
        /// <see cref="IFeature.InitializeFeature"/>
        /// </summary>
        public override void InitializeFeature()
        {
            ItemCollection dataCollection = new ItemCollection();
            foreach (var channel in Channels)
            {
                // Only parameters that have a tag in the device configuration are requested; if
                // none has one, the read is issued with an empty collection.
                if (_Device.FDADeviceConfiguration.GetDataItemTag(channel) != null)
                {
                    dataCollection.Add(new Item(channel));
                }
            }

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Low }, dataCollection,
                new SOLRELIO.Client.DeviceReadCallback(delegate(ReadResponse readResposne)
                {
                    // A failed or empty read leaves the actual-value table untouched, but the
                    // feature still becomes initialized and subscribes below, so later value
                    // changes can fill the table in.
                    if (StatusCode.IsGood(readResposne.Status) && readResposne.ResultCollection != null)
                    {
                        UpdateChannelValues(readResposne.ResultCollection);
                    }
                    else
                    {
                        _Log.Error("ChannelAssignmentFeature:: feature read failed.");
                    }
                    // Initialization is flagged and announced before the subscriptions are made,
                    // so listeners that query at once see only the read result.
                    _IsInitialized = true;
                    this.OnFeatureChanged(_FeatureName);
                    foreach (var channel in Channels)
                    {
                        // Subscribing inside the read callback means change events are handled
                        // only after the initial read has completed.
                        IVariable valueContainer = _Device.GetOrCreateVariable(channel);
                        if (valueContainer != null)
                        {
                            valueContainer.ValueChanged += new ValueChangedDelegate(valueContainer_ValueChanged);
                        }
                    }

                }));
        }

        /// <summary>
        /// Wraps one changed value in a one-item result collection named after the variable, so it
        /// follows the same update path as the initial read. Null arguments, null values and
        /// senders that are not IVariable are ignored.
        /// </summary>
        void valueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                IVariable srcVariable = sender as IVariable;
                if (srcVariable != null)
                {
                    ItemValueResult result = new ItemValueResult(srcVariable.Name);
                    result.Value = args.Value;
                    result.StatusCode = StatusCode.Good;
                    _Log.Debug("Channel Value Change update " + srcVariable.Name + " : Value " + result.Value);
                    ItemValueResultCollection itemValueCollection = new ItemValueResultCollection();
                    itemValueCollection.Add(result);
                    UpdateChannelValues(itemValueCollection);
                }
            }
        }

        
        /// <summary>
        /// For each known channel present in the results, converts the value to int and stores it;
        /// results under other names are ignored. A value that cannot be converted is logged and
        /// the previous entry stays. For example, 4 is stored as 4, while non-numeric text keeps
        /// the old value.
        /// </summary>
        private void UpdateChannelValues(ItemValueResultCollection resultCollection)
        {
            foreach (var channel in Channels)
            {
                if (resultCollection.Contains(channel))
                {
                    ItemValueResult resultItemValue = resultCollection[channel];
                    try
                    {
                        _ChannelActualValueDic[channel] = Convert.ToInt32(resultItemValue.Value);
                    }
                    catch (Exception generalException)
                    {
                        _Log.Error("ChannelAssignmentFeature :: UpdateChannelValues : Exception Captured in Channel Features" + generalException);
                    }
                }
            }
        }
        /// <summary>
        /// <see cref="IFeature.IsFeatureEnabled"/>
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsFeatureEnabled(String name)
        {
            bool retVal = false;
            // An unknown feature name, or a channel with no stored value, yields false instead of
            // throwing. _ChannelValueDic needs no check because the constructor fills it with the
            // same keys as _ChannelFeatureDic.
            if (_ChannelFeatureDic.ContainsKey(name) && _ChannelActualValueDic.ContainsKey(_ChannelFeatureDic[name]))
            {
                retVal = _ChannelActualValueDic[_ChannelFeatureDic[name]] == _ChannelValueDic[name];
            }
            _Log.Debug(" Is Feature Enabled for " + name + " result : " + retVal);
            return retVal;
        }
        #endregion

        #region IDispose
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
        #endregion
    }
}
