/*
 * Tracks the EnableGasStdVolCalcs flag and reports it as the feature state, with no license check.
 * Read fetches the flag asynchronously. The callback applies the response value, then
 * InitializeFeatureVariables lets a non-null variable value replace it and subscribes to changes.
 * Only after that is initialization flagged and announced.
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
    class IsGSVCoilEnabled : FeatureBase
    {
        #region Class Member Declarations
        /// <summary>
        /// False until a value arrives, so queries made before initialization answer false.
        /// </summary>
        private bool _IsGSVEnabled;
        #endregion

        #region Constructor
        public IsGSVCoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, device, logger)
        {
        }
        #endregion

        #region Overriden Methods

        public override void Read()
        {
            if (_Device == null)
            {
                // Without a device nothing is read and initialization is not flagged.
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("EnableGasStdVolCalcs"));

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Synchronous }, items, delegate(ReadResponse readResponse)
            {
                // The response must contain the requested item. The indexer result is dereferenced
                // without a separate presence check.
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["EnableGasStdVolCalcs"].Value != null)
                {
                    _IsGSVEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableGasStdVolCalcs"].Value);
                }
                InitializeFeatureVariables();
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }
        /// <summary>
        /// Called from the read callback after the response is applied; a null variable value
        /// leaves the response value in place.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            IVariable variable = _Device.GetOrCreateVariable("EnableGasStdVolCalcs");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    _IsGSVEnabled = Convert.ToBoolean(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(EnableGSVFrmHART_ValueChanged);
            }
        }
        void EnableGSVFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (args.Value != null))
            {
                // Convert.ToBoolean reads any nonzero number as true, the same rule the initial
                // read uses.
                _IsGSVEnabled = Convert.ToBoolean(args.Value);
            }
        }
        /// <summary>
        /// Returns the flag for any name.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            return _IsGSVEnabled;
        }
        #endregion
    }
}
