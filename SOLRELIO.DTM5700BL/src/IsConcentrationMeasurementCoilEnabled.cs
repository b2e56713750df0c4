/*
 * Tracks the CM_enable flag and reports the concentration measurement feature as on only when the
 * flag is set and the device says IsCMFeatureLicensed is true. Read fetches the flag
 * asynchronously. The callback applies the response, lets a non-null device variable value replace
 * it, subscribes to changes and then flags and announces initialization.
 */
#region Using Statements
using System;

using SOLRELIO.Feature;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Network;
#endregion

namespace SOLRELIO.DTM5700BL
{
    class IsConcentrationMeasurementCoilEnabled : FeatureBase
    {
        #region Class Member Declarations
        /// <summary>
        /// False until a read or a change event sets it.
        /// </summary>
        private bool _IsCMEnabled;
        #endregion

        #region Constructor
        public IsConcentrationMeasurementCoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, device, logger)
        {
        }
        #endregion

        #region Overriden Methods

        public override void Read()
        {
            if (_Device == null)
            {
                // Without a device the flag stays false and initialization is not flagged.
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("CM_enable"));

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Synchronous }, items, delegate(ReadResponse readResponse)
            {
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["CM_enable"].Value != null)
                {
                    // Convert.ToBoolean reads any nonzero number as true.
                    _IsCMEnabled = Convert.ToBoolean(readResponse.ResultCollection["CM_enable"].Value);
                }
                IVariable variable = _Device.GetOrCreateVariable("CM_enable");
                if (variable != null)
                {
                    if (variable.Value != null)
                    {
                        // Applied after the response, so a non-null variable value takes
                        // precedence.
                        _IsCMEnabled = Convert.ToBoolean(variable.Value);
                    }
                    variable.ValueChanged += new ValueChangedDelegate(EnableCMFrmHART_ValueChanged);
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }
        void EnableCMFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (args.Value != null))
            {
                // Change events count the text "1" as on; other non-text values are read with
                // Convert.ToBoolean, as the initial read does.
                _IsCMEnabled = (args.Value.ToString() == "1") || (!(args.Value is string) && Convert.ToBoolean(args.Value));
            }
        }
        /// <summary>
        /// Ignores the name; both the license query and the local flag must be true. Example: a
        /// flag that is true on an unlicensed device gives false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
            {
                return false;
            }
            if ((_Device.IsFeatureEnabled("IsCMFeatureLicensed")) && _IsCMEnabled)
            {
                    return true;
            }
            return false;
        }
        #endregion
    }
}
