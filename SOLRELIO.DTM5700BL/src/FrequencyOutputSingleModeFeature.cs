using System;
using System.Collections.Generic;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class Implements the Logic Determine if Frequency Output is Assigned to
    /// one of the channels "B or D"
    /// </summary>
    class FrequencyOutputSingleModeFeature : FeatureBase
    {
        /// <summary>
        /// These dictionaries are not used inside this class.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// This field is never read here.
        /// </summary>
        DateTime lastUpdatedTime = DateTime.MinValue;
        bool result = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrequencyOutputSingleModeFeature(string name, string value, ClientFDADevice device, ILogger logger)
            :base( name, device, logger)
        {
        }

        /// <summary>
        /// Implementaion of Abstract Read Method.
        /// </summary>
        public override void Read()
        {
            // There is no device state of its own. The result is computed from other features on
            // each call.
            _IsInitialized = true;
            OnFeatureInitialized(_Name);
        }

        /// <summary>
        /// Implements the Abstract IsFeatureAvailable Method.
        /// </summary>
        /// <returns></returns>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
                return false;
            //Specification Document VIA, Parameter No -00666
            if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput Or IsChannelDFrequencyOutput"))
            {
                result = true;
                if (_Device.IsFeatureEnabled("IsFrequencyOutputsAssigned") && !_Device.IsFeatureEnabled("IsFrequencyOutputSingleModeAssigned"))
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
    
            return result;
        }
    }
}
