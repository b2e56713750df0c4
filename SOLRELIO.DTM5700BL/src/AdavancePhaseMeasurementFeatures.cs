/*
 * Answers named advanced phase measurement queries by combining the device's license features with
 * a cached OutputType value. Read issues one high-priority asynchronous read of OutputType and
 * stores the parsed result in the callback. The callback then lets the device variable's current
 * value, when present, override that result, subscribes to the variable's changes, and marks the
 * feature initialized. IsFeatureEnabled first checks the licenses needed for each query name, then
 * checks the cache against the output types allowed for that name. While the cache is zero, every
 * query returns false.
 */
using System;
using System.Linq;

using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Common;
using DL = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using BL = SOLRELIO.Feature;


namespace SOLRELIO.DTM5700BL
{
    class AdavancePhaseMeasurementFeatures : SOLRELIO.Feature.FeatureBase
    {
        /// <summary>
        /// Cached OutputType value, written by the read callback, by the variable value and by
        /// OnValueChanged; it starts at zero.
        /// </summary>
        private UInt16 _IsAPMEnabled;

        public AdavancePhaseMeasurementFeatures(string name, string value, ClientFDADevice device,SOLRELIO.Util.ILogger logger)
            : base(name,device,logger)
        {
           
        }

        public override void Read()
        {
            // With no device, no read is made and the feature is never marked initialized.
            if (_Device == null)
                return;

            var items = new SOLRELIO.Data.ItemCollection();
            items.Add(new SOLRELIO.Data.Item("OutputType"));

            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Common.OperationPriority.HighPriority },
            items, (readResponse) =>
            {
                // The Contains check comes before the indexer, so a response without OutputType,
                // or with a null value, leaves the cache unchanged.
                if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("OutputType") && readResponse.ResultCollection["OutputType"].Value != null)
                {
                   
                        // On failure UInt16.TryParse writes zero to its out argument, so a
                        // non-numeric result resets the cache to 0.
                        UInt16.TryParse(readResponse.ResultCollection["OutputType"].Value.ToString(), out _IsAPMEnabled);
                    
                }

                // When the variable has a value it replaces what was parsed from the read
                // response, so the variable's value is the one kept.
                var outputTypeContainer = _Device.GetOrCreateVariable("OutputType");
                if (outputTypeContainer != null)
                {
                    if (outputTypeContainer.Value != null)
                    {
                        _IsAPMEnabled = Convert.ToUInt16(outputTypeContainer.Value);
                    }

                    outputTypeContainer.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(OnValueChanged);
                }
                // The flag and notification follow the cache load, so a caller reacting to
                // initialization sees the loaded value.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });

        }

        void OnValueChanged(object sender, DL.ValueChangedEventArgs args)
        {
            // A null event or null value leaves the cached output type as it was.
            if (args != null && args.Value != null)
            {
                _IsAPMEnabled = Convert.ToUInt16(args.Value);
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            var value = false;
            if (_Device == null)
                return false;
            switch (name)
            {
                case "IsAPMEnabled":
                    // Any one of the three licenses is enough here. Example: only the TMR gas
                    // license with OutputType 1 gives true, while IsAPMTMREnabled would give
                    // false.
                    if(_Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed") || _Device.IsFeatureEnabled("IsAPMNetOilLicensed") || _Device.IsFeatureEnabled("IsAPMTMRGasLicensed"))
                    {
                        if (_IsAPMEnabled != 0)
                            value = true;
                        else
                            value = false;
                    }
                    else
                        value = false;
                    break;

                case "IsAPMNetOilAndLiquidwithGasEnabled":
                    // Both the net oil and single liquid licenses are required, and only output
                    // types 2 and 4 qualify.
                    if(_Device.IsFeatureEnabled("IsAPMNetOilLicensed") && _Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed"))
                    {
                        if (_IsAPMEnabled == 2 || _IsAPMEnabled == 4)
                            value = true;
                        else
                            value = false;
                    }
                    else
                        value = false;
                    break;
                   
                    case "IsAPMSingleLiquidEnabled":
                         if(_Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed"))
                        {
                        // Example: output type 3 with the single liquid license is true here, and
                        // false for every net oil query.
                        if (_IsAPMEnabled == 1 || _IsAPMEnabled == 3)
                            value = true;
                        else
                            value = false;
                    }
                    else
                        value = false;
                    break;

                case "IsAPMTMREnabled":
                    if(_Device.IsFeatureEnabled("IsAPMTMRGasLicensed"))
                    {
                        // Only output type 5 qualifies, and only under the TMR gas license.
                        if (_IsAPMEnabled == 5)
                            value = true;
                        else
                            value = false;
                    }
                    else
                        value = false;
                    break;
                
                case "IsAPMNetOilEnabled":
                     if(_Device.IsFeatureEnabled("IsAPMNetOilLicensed"))
                     {
                        // Output type 6 is accepted here but not by
                        // IsAPMNetOilAndLiquidwithGasEnabled, which stops at 2 and 4.
                        if (_IsAPMEnabled == 2 || _IsAPMEnabled == 4 || _IsAPMEnabled== 6)
                            value = true;
                        else
                            value = false;
                    }
                    else
                        value = false;
                    break;
                
                // Unknown query names return false even when a license and output type are
                // present.
                default:
                    value = false;
                    break;
            }
            return value;
        }
    }
}
