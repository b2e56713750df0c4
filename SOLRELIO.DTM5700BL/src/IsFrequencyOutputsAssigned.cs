using System;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class implements the Logic to determine if the 'Frequency' Type
    /// is assigned to two Output Channels
    /// </summary>
    internal class IsFrequencyOutputsAssigned :FeatureBase
    {
        /// <summary>
        /// Stays 0 until a value arrives, and 0 is the mode that the single-mode check accepts.
        /// </summary>
        int FrequencyOutputModeValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public IsFrequencyOutputsAssigned(string name, string value,SOLRELIO.Network.IDevice device, SOLRELIO.Util.ILogger logger)
            :base( name, device, logger)
        {
        }

        /// <summary>
        /// Abstract Read Method Implementation
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
                return;

            ItemCollection itemList = new ItemCollection();
            itemList.Add(new Item("FrequencyOutputMode"));

            // This callback can run after the synchronous cached read below and overwrite its
            // value with the device value.
            _Device.ReadAsync(new OperationContext { Priority = 0 }, itemList,
             delegate(ReadResponse readResponse)
             {
                 // The indexer on the result collection is dereferenced directly, so the item is
                 // assumed to be present in the response.
                 if (readResponse != null &&
                    readResponse.ResultCollection != null &&
                    readResponse.ResultCollection["FrequencyOutputMode"].Value != null)
                 {
                     FrequencyOutputModeValue = Convert.ToUInt16(readResponse.ResultCollection["FrequencyOutputMode"].Value);
                 }

                 _IsInitialized = true;
                 OnFeatureInitialized(_Name);
             });

            // The cached variable value is used right away, so the check has a value before the
            // async read returns.
            IVariable FrequencyOutputModeDetailsContainer = _Device.GetOrCreateVariable("FrequencyOutputMode");
            if (FrequencyOutputModeDetailsContainer != null)
            {
                if (FrequencyOutputModeDetailsContainer.Value != null)
                {
                    FrequencyOutputModeValue = Convert.ToUInt16(FrequencyOutputModeDetailsContainer.Value);
                }

                FrequencyOutputModeDetailsContainer.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        /// <summary>
        /// Event to update the Frequency Output Mode value
        /// </summary>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                FrequencyOutputModeValue = Convert.ToUInt16(args.Value);
            }
        }

        /// <summary>
        /// Implements the Abstract IsFeatureAvailable Method
        /// </summary>
        /// <returns>
        /// Boolean : true if Channel C and Channel B or D are assigned the Frequency Output,
        /// for the single mode check only when the Frequency Output Mode is 0
        /// </returns>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
                return false;

            // Both frequency outputs count as assigned when C is frequency output together with B
            // or with D.
            if (name == "IsFrequencyOutputsAssigned")
            {
                if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput And IsChannelCFrequencyOutput") ||
                    _Device.IsFeatureSetMatch("IsChannelDFrequencyOutput And IsChannelCFrequencyOutput"))
                {
                    return true;
                } 
            }

            // Same channel pair test as above, but it only passes when the frequency output mode
            // is 0. Any other mode gives false.
            if (name == "IsFrequencyOutputSingleModeAssigned" && FrequencyOutputModeValue == 0)
            {
                if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput And IsChannelCFrequencyOutput") ||
                    _Device.IsFeatureSetMatch("IsChannelDFrequencyOutput And IsChannelCFrequencyOutput"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
