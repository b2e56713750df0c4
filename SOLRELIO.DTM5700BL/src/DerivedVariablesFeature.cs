/*
 * Reports which enhanced density mode the device is in by caching EnhancedDensityMode and matching
 * it against the query name. Read issues a high-priority asynchronous read and parses the result
 * into the cache. It then reparses from the device variable when that has a value, subscribes to
 * the variable's changes, and marks the feature initialized. IsFeatureEnabled maps eight query
 * names to mode values 1 through 8 and is true only when the cache equals the mapped value. Before
 * any value is stored the cache is zero, which matches no name.
 */
using System;

using BL = SOLRELIO.Feature;
using DL = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using CL = SOLRELIO.Client;


namespace SOLRELIO.DTM5700BL
{   
    class DerivedVariablesFeature : SOLRELIO.Feature.FeatureBase
    {
        /// <summary>
        /// Cached mode value. UInt16.TryParse sets it to zero on failure, so an unparsable value
        /// turns every query false.
        /// </summary>
        UInt16 _CMValue;

        public DerivedVariablesFeature(string name, string value, CL.ClientFDADevice device, SOLRELIO.Util.ILogger logger)
            : base(name, device, logger)
        {

        }

        public override void Read()
        {
            if(_Device == null)
                return;

            var items = new DL.ItemCollection();
            items.Add(new DL.Item("EnhancedDensityMode"));

            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Common.OperationPriority.HighPriority }, items, (readResponse) =>
            {
                // The parse runs only after the earlier checks pass, because of &&
                // short-circuiting; a failed parse is logged and leaves the cache at 0.
                if (readResponse != null && readResponse.ResultCollection != null &&
                    readResponse.ResultCollection["EnhancedDensityMode"].Value != null &&
                    !UInt16.TryParse(((readResponse.ResultCollection["EnhancedDensityMode"].Value)).ToString(), out _CMValue))
                {
                    _Log.Error("DerivedVariablesFeature :: InitializeFeature : Failed to parse the  Derived Variable response value");
                }

                // A variable value, when present, is parsed after the read response, so its result
                // is the one kept.
                var cmValueContainer = _Device.GetOrCreateVariable("EnhancedDensityMode");
                if (cmValueContainer != null)
                {
                    if (cmValueContainer.Value != null)
                    {
                        if (!UInt16.TryParse((cmValueContainer.Value).ToString(), out _CMValue))
                        {
                            _Log.Error("DerivedVariablesFeature :: InitializeFeature : Failed to parse the Derived Variable response value");
                        }

                    }
                    // From here on, each change to the variable updates the cache through
                    // cmValueContainer_ValueChanged.
                    cmValueContainer.ValueChanged += new DL.ValueChangedDelegate(cmValueContainer_ValueChanged);
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }
        
        /// <summary>
        /// Each change is parsed from its string form; a non-numeric value is logged and resets the
        /// cache to 0.
        /// </summary>
        void cmValueContainer_ValueChanged(object sender, DL.ValueChangedEventArgs args)
        {
            if (!UInt16.TryParse(((args.Value)).ToString(), out _CMValue))
            {
                _Log.Error("DerivedVariablesFeature :: InitializeFeature : Failed to parse the Derived Variable response value");
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            var value = false;
            // Without a device every name returns false, even if a mode value is cached.
            if (_Device == null)
            {
                _Log.Error("DerivedVariablesFeature :: IsFeatureEnabled() : Verification value is Null");
                return false;
            }
            switch (name)
            {
                // Example: a cached value of 3 makes only IsCMValMassConcDens true and the other
                // seven names false.
                case "IsCMValDensityAtRef":
                    if (_CMValue == 1)
                        value = true;
                    else
                        value = false;
                    break;


                case "IsCMValSpecificGravity":
                    if (_CMValue == 2)
                        value = true;
                    else
                        value = false;
                    break;

                case "IsCMValMassConcDens":
                    if (_CMValue == 3)
                        value = true;
                    else
                        value = false;
                    break;

                case "IsCMValMassConcenSG":
                    if (_CMValue == 4)
                        value = true;
                    else
                        value = false;
                    break;

                case "IsCMValVolConDens":
                    if (_CMValue == 5)
                        value = true;
                    else
                        value = false;
                    break;

                case "IsCMValVolConSG":
                    if (_CMValue == 6)
                        value = true;
                    else
                        value = false;
                    break;

                case "IsCMValConcDens":
                    if (_CMValue == 7)
                        value = true;
                    else
                        value = false;
                    break;

                case "IsCMValConcSG":
                    if (_CMValue == 8)
                        value = true;
                    else
                        value = false;
                    break;

                // Any name not listed returns false, whatever the mode.
                default:
                    value = false;
                    break;
            }
            return value;
        }
    }
}
