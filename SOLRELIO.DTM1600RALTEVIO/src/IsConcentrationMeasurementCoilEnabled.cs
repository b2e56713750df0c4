/*
 * Tracks the device's CM_enable value as a boolean and reports the feature as enabled only when
 * that value is true and the device also reports IsCMFeatureLicensed. InitializeFeature starts an
 * asynchronous read of CM_enable, then applies any value the device variable already holds and
 * subscribes to its changes. The read callback and the change handler write the same flag, so
 * whichever arrives last wins.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Enable the CM
    /// </summary>
    class IsConcentrationMeasurementCoilEnabled : FeatureBase, IFeature
    {
        #region Fields
        /// <summary>
        /// Stays false until a read result, the cached variable or a change event supplies a value.
        /// </summary>
        private bool _IsCMEnabled = false;
        #endregion

        #region Constructor
        public IsConcentrationMeasurementCoilEnabled(string value, IDevice device, NLog.Logger logger)
            : base(value, device, logger)
        {

        }


        #endregion
        #region Methods
        public override void InitializeFeature()
        {
            if (_Device == null) return;

            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("CM_enable"));


            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal }, itemCollection, (readResponse) =>
            {
                // The feature is marked initialized as soon as the read answers, even when the
                // value is null and the flag is left unchanged.
                _IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && (readResponse.ResultCollection["CM_enable"].Value != null))
                {
                    // Convert.ToBoolean turns a nonzero number into true and 0 into false.
                    _IsCMEnabled = Convert.ToBoolean(readResponse.ResultCollection["CM_enable"].Value);
                }
            });

            // Copying a value the variable already holds gives the flag a value before the
            // asynchronous read completes.
            IVariable CM_enable = _Device.GetOrCreateVariable("CM_enable");
            if (CM_enable != null)
            {
                if (CM_enable.Value != null)
                {
                    _IsCMEnabled = Convert.ToBoolean(CM_enable.Value);
                }

                CM_enable.ValueChanged += OnValueChanged;
            }
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null argument or null value is ignored, so the last known state is kept.
            if (args != null && args.Value != null)
            {
                _IsCMEnabled = Convert.ToBoolean(args.Value);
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
            if (_Device == null)
            {
                return false;
            }

            // Both the device-level license and the local enable flag must be true. Either one
            // false gives false, and the name argument is not used.
            if (_Device.IsFeatureEnabled("IsCMFeatureLicensed") && _IsCMEnabled)
            {
                return true;
            }

            return false;
        }
        #endregion
        #region IFeature Members

        /// <summary>
        /// Forwards to FeatureBase, so the interface and the base class share one initialization
        /// flag and one set of subscribers.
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
