/*
 * Tracks the type code the device reports for each of four output channels, and answers whether a
 * named channel feature is active by comparing that channel's code with an expected code. Read
 * queues an asynchronous read of the channel tags that the device configuration defines. Its
 * callback stores any good values, signals initialization, and then subscribes to value changes on
 * each channel variable. The read callback and change events both feed UpdateChannelValues, which
 * writes _ChannelActualValueDic. IsFeatureEnabled only reads that dictionary, so a channel with no
 * value yet makes all of its features report false.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Feature;  

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This Class Contains Logic for Reading the Channel Assignments
    /// and Enabling and Dissabling it based on the Existing Conditions
    /// </summary>
    internal class ChannelAssignmentFeature : FeatureBase
    {
        /// <summary>
        /// The four channel tags that are read and watched. UpdateChannelValues looks only at these
        /// names, so a value under any other name is ignored.
        /// </summary>
        string[] _Channels = new string[4] {"OutputChannelATypeAssignment",
                                           "OutputChannelBTypeAssignment",
                                           "OutputChannelCTypeAssignment",
                                           "OutputChannelDTypeAssignment"};

        /// <summary>
        /// Maps a feature name to the channel tag it depends on. Several features share one
        /// channel, and each expects a different code, so at most one feature of a channel can be
        /// enabled at a time.
        /// </summary>
        Dictionary<string, string> _ChannelFeatureDic = new Dictionary<string, string>();
        /// <summary>
        /// Maps a feature name to the type code its channel must hold. IsFeatureEnabled checks only
        /// _ChannelFeatureDic for the key before indexing here, so both dictionaries must have the
        /// same keys.
        /// </summary>
        Dictionary<string, int> _ChannelValueDic = new Dictionary<string, int>();
        /// <summary>
        /// Holds the last code seen for each channel tag. It is empty until the first good read or
        /// change event.
        /// </summary>
        Dictionary<string, int> _ChannelActualValueDic = new Dictionary<string, int>();

        /// <summary>
        /// Parameterized Constructor 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public ChannelAssignmentFeature(string name, string value, IDevice device, ILogger logger):base(name,device,logger)
        {
            // Dictionary.Add throws on a duplicate key, so each feature name can be registered
            // only once.
            _ChannelFeatureDic.Add("IsChannelAPrimaryOutput","OutputChannelATypeAssignment");
            _ChannelFeatureDic.Add("IsChannelBSecondaryOutput","OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelBDiscreteOutput","OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelBFrequencyOutput","OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelCFrequencyOutput","OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelCDiscreteInput","OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelCTertiaryOutput","OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelCDiscreteOutput","OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelCFrequencyInput","OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelDPrimaryInput","OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelDFrequencyOutput","OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelDDiscreteOutput","OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelDDiscreteInput","OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelDFrequencyInput","OutputChannelDTypeAssignment");

            // The same code can belong to different channels, for example 10 for both B and D
            // frequency output. This is fine because each comparison is made within one channel.
            _ChannelValueDic.Add("IsChannelAPrimaryOutput",0);
            _ChannelValueDic.Add("IsChannelBSecondaryOutput",3);
            _ChannelValueDic.Add("IsChannelBDiscreteOutput",4);
            _ChannelValueDic.Add("IsChannelBFrequencyOutput",10);
            _ChannelValueDic.Add("IsChannelCFrequencyOutput",1);
            _ChannelValueDic.Add("IsChannelCDiscreteInput",5);
            _ChannelValueDic.Add("IsChannelCTertiaryOutput",9);
            _ChannelValueDic.Add("IsChannelCDiscreteOutput",11);
            _ChannelValueDic.Add("IsChannelCFrequencyInput",14);
            _ChannelValueDic.Add("IsChannelDPrimaryInput",7);
            _ChannelValueDic.Add("IsChannelDFrequencyOutput",10);
            _ChannelValueDic.Add("IsChannelDDiscreteOutput",12);
            _ChannelValueDic.Add("IsChannelDDiscreteInput",13);
            _ChannelValueDic.Add("IsChannelDFrequencyInput",14);

            // IsFeatureEnabled logs through _Log.
            _Log = logger;
        }

        /// <summary>
        /// Implementaion of Abstract Read Function
        /// Calls Read Acync 
        /// Stores the Channel Values
        /// </summary>
        public override void Read()
        {
            // Without a device nothing is read, and initialization is never signaled.
            if (_Device == null)
                return;

            ItemCollection itemCollection = new ItemCollection();

            foreach (string item in _Channels)
            {
                // Only tags known to the device configuration are requested. If none are known,
                // the read is still issued with an empty collection.
                if (_Device.FDADeviceConfiguration.GetDataItemTag(item) != null)
                {
                    itemCollection.Add(new Item(item));
                }
            }

            // The callback runs later, so Read returns before any channel value is stored.
            _Device.ReadAsync(new OperationContext { Priority = 1 }, itemCollection,
                delegate(ReadResponse readResposne)
                {
                    // A bad status or null results leave the stored codes unchanged.
                    // Initialization is still signaled below, and features then report false.
                    if (StatusCode.IsGood(readResposne.Status))
                    {
                        if (readResposne.ResultCollection != null)
                            UpdateChannelValues(readResposne.ResultCollection);	
                    }
                    // Listeners are told about initialization before the change subscriptions
                    // below are added.
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    foreach (string  channel in _Channels)
                    {
                        // The device is checked again inside the loop because this callback runs
                        // after Read has returned.
                        if (_Device == null)
                            return;

                        // All four channels are subscribed, not only the ones requested above.
                        IVariable created = _Device.GetOrCreateVariable(channel);
                        if (created != null)
                            created.ValueChanged += new ValueChangedDelegate(OnValueChanged);
                    }

                });

       
        }

        /// <summary>
        /// Checks whether the channel of the given feature is assigned the feature's type
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public override bool IsFeatureEnabled(string name)
        {
            // default set to false 
            bool isFeatureEnabled = false;

            //Checking the Current Value is equal to the DicValue
            if (_ChannelFeatureDic.ContainsKey(name) && _ChannelActualValueDic.ContainsKey(_ChannelFeatureDic[name]))
                isFeatureEnabled = _ChannelActualValueDic[(_ChannelFeatureDic[name])] == _ChannelValueDic[name];

            // Logs every query with its result.
            _Log.Debug(" Is Feature Enabled for " + name + " result : " + isFeatureEnabled);
            return isFeatureEnabled;
        }

        /// <summary>
        /// Wraps a single changed value in a one-item result collection marked Good, so it follows
        /// the same path as a read result. It takes effect only if the sender's Name is one of the
        /// four tags.
        /// </summary>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                IVariable var = sender as IVariable;
                if (var != null)
                {
                    ItemValueResult result = new ItemValueResult(var.Name);
                    result.Value = args.Value;
                    result.StatusCode = StatusCode.Good;
                    _Log.Debug("Channel Value Change update " + var.Name + " : Value " + result.Value);
                    ItemValueResultCollection resultCollection = new ItemValueResultCollection();
                    resultCollection.Add(result);
                    UpdateChannelValues( resultCollection);
                }
            }
        }

        /// <summary>
        /// For example, if OutputChannelBTypeAssignment arrives as 4, IsChannelBDiscreteOutput
        /// becomes true and IsChannelBSecondaryOutput (code 3) becomes false. Convert.ToInt32 is
        /// not guarded here, so a value that cannot be converted throws to the caller.
        /// </summary>
        void UpdateChannelValues(ItemValueResultCollection resultCollection)
        {
            foreach (string item in _Channels)
            {
                if (resultCollection.Contains(item))
                {
                    ItemValueResult result = resultCollection[item];
                    if (result != null && result.Value != null)
                    {
                        // The indexer adds a new entry or overwrites the old one, so only the
                        // latest code is kept.
                        _ChannelActualValueDic[item] = Convert.ToInt32(result.Value);
                    }
                }
            }
        }
    }
}
