/*
 * Decides whether single-mode frequency output applies, using only the device's feature-set
 * expressions and other device features. No register is read, so the feature marks itself
 * initialized at once. The answer is true when channel B or D is a frequency output, unless
 * frequency outputs are assigned without the single-mode assignment.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;
using System;
using System.Collections.Generic;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class FrequencyOutputSingleModeFeature : FeatureBase
    {
        #region "Properties"

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region "Private members"

        private DateTime lastUpdatedTime = DateTime.MinValue;
        /// <summary>
        /// This field is overwritten on every call, so its starting value of true is never returned
        /// as it stands.
        /// </summary>
        private bool result = true;

        #endregion

        #region "Constructor"
        public FrequencyOutputSingleModeFeature(string value, ClientFDADevice device, Logger logger)
            : base(value, device, logger)
        {

        }
        #endregion

        #region "Overrides"
        /// <summary>
        /// InitializeFeature
        /// </summary>
        public override void InitializeFeature()
        {
            this._IsInitialized = true;
        }

        public bool IsFeatureEnabled(string name)
        {
			if (this._Device == null)
            {
                return false;
            }

			// Either channel B or channel D being a frequency output qualifies.
			if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput Or IsChannelDFrequencyOutput"))
            {
                result = true;
                // If frequency outputs are assigned but single mode is not, the result is false
                // even when a channel qualifies.
                if (_Device.IsFeatureEnabled("IsFrequencyOutputsAssigned") &&
                   !_Device.IsFeatureEnabled("IsFrequencyOutputSingleModeAssigned"))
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
        #endregion
    }
}
