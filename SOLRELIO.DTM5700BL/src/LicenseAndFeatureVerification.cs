/*
 * Answers channel and option feature names by requiring two device-level features together: a
 * license feature and a matching enable feature. Read does no device input or output; it only
 * signals initialization straight away. IsFeatureEnabled maps each known name to a license/enable
 * pair, and FeatureCheck joins the pair into one expression for the device's feature-set matcher.
 * Names not in the chain, and any query made without a device, return false.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Feature;  

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This Class Contain logic for the License and Other Features Enabled
    /// </summary>
    class LicenseAndFeatureVerification :FeatureBase
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public LicenseAndFeatureVerification(string name, string value, IDevice device, ILogger logger)
            :base( value, device, logger)
        {
        }

        /// <summary>
        /// Implementaion of Abstract Read Method.
        /// </summary>
        public override void Read()
        {
            _IsInitialized = true;
            // The base receives the constructor's value argument in place of name, and that is
            // what is reported here as the name.
            OnFeatureInitialized(_Name);
        }

        /// <summary>
        /// Implements the Abstract IsFeatureAvailable Method.
        /// </summary>
        /// <returns></returns>
        public override bool IsFeatureEnabled(string name)
        {

            // Names are compared exactly, with case sensitivity. For channel names, the enable
            // feature is the requested name without its leading "Is". For example,
            // IsChannelCDiscreteInput checks IsChannelCLicensed with ChannelCDiscreteInput.
            if (name == "IsChannelAPrimarymAOutput")
            {
               return FeatureCheck("IsChannelALicensed","ChannelAPrimarymAOutput");
            }
            else if (name == "IsChannelBSecondaryOutput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryOutput");
            }
             else if (name == "IsChannelBSecondaryFrequencyOutput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryFrequencyOutput");
            }
              else if (name == "IsChannelBDiscreteOutput")
            {
                return FeatureCheck("IsChannelBLicensed", "ChannelBDiscreteOutput");
            }
              else if (name == "IsChannelCTertiaryOutput")
            {
                return FeatureCheck("IsChannelCLicensed", "ChannelCTertiaryOutput");
            }
              else if (name == "IsChannelCFrequency")
            {
                return FeatureCheck("IsChannelCLicensed", "ChannelCFrequency");
            }
               else if (name == "IsChannelCSecondaryDiscreteOutput")
            {
                return FeatureCheck("IsChannelCLicensed", "ChannelCSecondaryDiscreteOutput");
            }
               else if (name == "IsChannelCDiscreteInput")
            {
                return FeatureCheck("IsChannelCLicensed", "ChannelCDiscreteInput");
            } 
               else if (name == "IsChannelDSecondaryFrequencyOutput")
            {
                return FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryFrequencyOutput");
            }
               else if (name == "IsChannelDTertiaryDiscreteOutput")
            {
                return FeatureCheck("IsChannelDLicensed", "ChannelDTertiaryDiscreteOutput");
            } 
               else if (name == "IsChannelDSecondaryDiscreteInput")
            {
                return FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryDiscreteInput");
            }
               else if (name == "IsChannelDPrimaryInput")
            {
                return FeatureCheck("IsChannelDLicensed", "ChannelDPrimaryInput");
            }
               else if (name == "IsChannelDFrequencyInput")
            {
                return FeatureCheck("IsChannelDLicensed", "ChannelDFrequencyInput");
            }
               else if (name == "IsAPIFeatureEnabled")
            {
                // The option features below use enable names that do not follow the channel
                // pattern.
                return FeatureCheck("IsAPIFeatureLicensed", "API");
            }
               else if (name == "IsEDFeatureEnabled")
            {
                // The ED feature depends on the CM license, not on an ED license.
                return FeatureCheck("IsCMFeatureLicensed", "ED");
            }

               else if (name == "IsTBRFeatureEnabled")
            {
                // Unlike the channel entries, this enable name keeps its "Is" prefix.
                return FeatureCheck("IsTBRFeatureLicensed", "IsTBRFeatureCoilEnabled");
            }
            else
                return false;
        }

        /// <summary>
        /// Checks channels by the given Channel Name String
        /// </summary>
        /// <param name="channelLicensed"></param>
        /// <param name="featureEnabled"></param>
        /// <returns></returns>
        private bool FeatureCheck(string channelLicensed,string featureEnabled)
        {
            // Without a device, every mapped name reports false.
            if (_Device == null)
                return false;

            // Builds an expression such as "IsChannelBLicensed And ChannelBDiscreteOutput". The
            // result is whatever the device's matcher returns for that expression.
            if (_Device.IsFeatureSetMatch(channelLicensed +" And "+ featureEnabled))
                return true;
            else
                return false;
        }
    }
}
