/*
 * Tracks the device's enable_api flag and reports the API feature as on only when that flag is set
 * and the device says IsAPIFeatureLicensed is true. Read fetches the flag asynchronously. The
 * callback applies the response value, then lets the device variable's value replace it. It then
 * subscribes to the variable's changes and only after that flags and announces initialization.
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
    class IsAPICoilEnabled : FeatureBase
    {
        #region Class Member Declarations
        private bool _IsAPIEnabled;
        #endregion

        #region Constructor
        public IsAPICoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, device, logger)
        {
        }
        #endregion

        #region Overriden Methods

        public override void Read()
        {
            // Without a device the flag stays false and initialization is not flagged.
            if (_Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("enable_api"));

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Synchronous }, items, delegate(ReadResponse readResponse)
            {
                // A null response or a null value keeps the flag at its previous state.
                if (readResponse != null && readResponse.ResultCollection != null && ((ItemValue)readResponse.ResultCollection["enable_api"]).Value != null)
                {
                    _IsAPIEnabled = Convert.ToBoolean(((ItemValue)readResponse.ResultCollection["enable_api"]).Value);
                }
                IVariable variable = _Device.GetOrCreateVariable("enable_api");
                if (variable != null)
                {
                    if (variable.Value != null)
                    {
                        // Runs after the response is applied, so a non-null variable value wins.
                        _IsAPIEnabled = Convert.ToBoolean(variable.Value);
                    }
                    variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (args.Value != null))
            {
                // Convert.ToBoolean treats any nonzero number as on, matching the initial read.
                _IsAPIEnabled = Convert.ToBoolean((Object)args.Value);
            }
        }
        /// <summary>
        /// The name argument is not consulted; the answer comes from the device's license query and
        /// the local flag. Example: licensed but enable_api 0 gives false, and enable_api 1 but
        /// unlicensed also gives false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
            {
                return false;
            }
            if ((_Device.IsFeatureEnabled("IsAPIFeatureLicensed")) && _IsAPIEnabled)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
