/*
 * Answers licensing questions for channel outputs and optional features. Each known feature name
 * maps to a pair made of a license feature and an enable feature. The device must match both,
 * joined with "And" in a feature-set expression. The feature reads no register and is initialized
 * at once.
 */
using SOLRELIO.Client;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;
using System.Collections.Generic;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class LicenseAndFeatureVerification : FeatureBase
    {
        #region "Properties"

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        #region "Constructor"
        public LicenseAndFeatureVerification(string value, ClientFDADevice device, Logger logger)
            : base(value, device, logger)
        {


        }
        #endregion
        #region "Methods"
        public override void InitializeFeature()
        {
            this._IsInitialized = true;
        }

        public bool IsFeatureEnabled(string name)
        {
            // All four channel names depend on the channel B license, including the channel C
            // discrete input.
            if (name == "IsChannelBSecondaryOutput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryOutput");
            }

            if (name == "IsChannelBSecondaryFrequencyOutput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryFrequencyOutput");
            }
            if (name == "IsChannelBDiscreteOutput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelBDiscreteOutput");
            }
            if (name == "IsChannelCDiscreteInput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelCDiscreteInput");
            }
            if (name == "IsAPIFeatureEnabled")
            {
                return FeatureCheck("IsAPIFeatureLicensed", "API");
            }
            if (name == "IsEDFeatureEnabled")
            {
                return FeatureCheck("IsCMFeatureLicensed", "ED");
            }

            // Names not listed here give false.
            return false;
        }

        /// <summary>
        /// For example, FeatureCheck("IsAPIFeatureLicensed", "API") asks the device to match
        /// "IsAPIFeatureLicensed And API". A device without the license gives false even if API is
        /// present.
        /// </summary>
        private bool FeatureCheck(string channelLicensed, string featureEnabled)
        {
            if (this._Device == null)
            {
                return false;
            }

            if (_Device.IsFeatureSetMatch(channelLicensed + " And " + featureEnabled))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
