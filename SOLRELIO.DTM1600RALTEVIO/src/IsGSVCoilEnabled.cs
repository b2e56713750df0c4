/*
 * Tracks the device's EnableGasStdVolCalcs value as a boolean and reports it for any feature name
 * asked, with no license check. InitializeFeature starts an asynchronous read of the item, then
 * applies any value the device variable of that name already holds and subscribes to its changes.
 * The read callback and the change handler write the same flag, so the latest arrival decides the
 * answer.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class IsGSVCoilEnabled : FeatureBase, IFeature
    {
        #region Fields

        /// <summary>
        /// Stays false until a read result, the cached variable or a change event supplies a value.
        /// </summary>
        private bool _IsGSVEnabled = false;
        /// <summary>
        /// Logger created for this class name, separate from the logger passed to the base
        /// constructor.
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor
        public IsGSVCoilEnabled(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {

        }

        #endregion
        #region Methods
        public override void InitializeFeature()
        {
            if (_Device == null) return;

            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("EnableGasStdVolCalcs"));


            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal }, itemCollection, (readResponse) =>
            {
                // Initialization is flagged when the read answers, whether or not a value came
                // back.
                _IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && (readResponse.ResultCollection["EnableGasStdVolCalcs"].Value != null))
                {
                    // A nonzero numeric value converts to true and 0 to false; a null value skips
                    // this step.
                    _IsGSVEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableGasStdVolCalcs"].Value);
                }
            });

            // Copying an existing variable value lets the flag be set before the asynchronous read
            // finishes.
            IVariable gsvEnableContainer = _Device.GetOrCreateVariable("EnableGasStdVolCalcs");
            if (gsvEnableContainer != null)
            {
                if (gsvEnableContainer.Value != null)
                {
                    _IsGSVEnabled = Convert.ToBoolean(gsvEnableContainer.Value);
                }

                // Later changes of the variable update the flag through
                // EnableGSVFrmHART_ValueChanged.
                gsvEnableContainer.ValueChanged += EnableGSVFrmHART_ValueChanged;
            }
        }

        private void EnableGSVFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null argument or null value is ignored, so the last known state is kept.
            if (args != null && args.Value != null)
            {
                _IsGSVEnabled = Convert.ToBoolean(args.Value);
            }
        }
        #endregion
        #region IFeature Members

        /// <summary>
        /// Determines whether the [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name is ignored. The answer is the last value seen from any of the three update
            // paths.
            return _IsGSVEnabled;

        }
        #endregion

        #region IFeature Members

        /// <summary>
        /// Forwards to FeatureBase, so both views share one initialization flag and one set of
        /// FeatureChanged subscribers.
        /// </summary>
        bool SOLRELIO.Feature.IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        event FeatureChangedDelegate SOLRELIO.Feature.IFeature.FeatureChanged
        {
            add { base.FeatureChanged += value; }
            remove { base.FeatureChanged -= value; }
        }

        #endregion
    }
}
