/*
 * Keeps a flag that is true when BatcherFlowSource reads as the text "0" and false for any other
 * value. Read fetches the value asynchronously. The callback sets the flag from the response, lets
 * a non-null device variable value replace it, subscribes to the variable's changes and then flags
 * and announces initialization.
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
    class IsBatchSourceMassEnabled : FeatureBase
    {
        #region Class Member Declarations
        /// <summary>
        /// False until a value arrives, so before initialization the feature reports off.
        /// </summary>
        private bool _IsBatchSourceMass;
        #endregion

        #region Constructor
        public IsBatchSourceMassEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, device, logger)
        {
        }
        #endregion

        #region Overriden Methods

        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("BatcherFlowSource"));

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Synchronous }, items, delegate(ReadResponse readResponse)
            {
                // Values are compared through ToString, so an integer 0 and the string "0" both
                // count, while a text value such as "00" does not.
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["BatcherFlowSource"].Value != null)
                {
                    if (readResponse.ResultCollection["BatcherFlowSource"].Value.ToString() == "0")
                    {
                        _IsBatchSourceMass = true;
                    }
                    else
                    {
                        _IsBatchSourceMass = false;
                    }
                }
                // Subscribing happens even when the response was null, so later changes still
                // update the flag.
                IVariable variable = _Device.GetOrCreateVariable("BatcherFlowSource");
                if (variable != null)
                {
                    // A null variable value leaves the flag as the response set it.
                    if (variable.Value != null && variable.Value.ToString() == "0")
                    {
                        _IsBatchSourceMass = true;
                    }
                    else if (variable.Value != null)
                    {
                        _IsBatchSourceMass = false;
                    }
                    variable.ValueChanged += new ValueChangedDelegate(OnBatcherFlowSourceValueChanged);
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }
        /// <summary>
        /// Any non-null value other than "0" clears the flag; a null value keeps the last state.
        /// </summary>
        void OnBatcherFlowSourceValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (args.Value != null))
            {
                if (args.Value.ToString() == "0")
                {
                    _IsBatchSourceMass = true;
                }
                else
                {
                    _IsBatchSourceMass = false;
                }
            }
        }
        /// <summary>
        /// Returns the flag for any name and consults no license, unlike the coil features that
        /// also ask the device.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            return _IsBatchSourceMass;
        }
        #endregion
    }
}
