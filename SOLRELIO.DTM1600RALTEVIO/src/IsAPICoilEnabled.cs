/*
 * Tracks the device's enable_api value as a boolean and reports the feature as enabled only when
 * that value is true and the device also reports IsAPIFeatureLicensed. InitializeFeature starts an
 * asynchronous read of enable_api, then applies any value the device variable of that name already
 * holds and subscribes to its changes. The read callback and the change handler both write the
 * same flag, so the latest one wins.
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
    /// Enable the API
    /// </summary>
    class IsAPICoilEnabled : FeatureBase, IFeature
    {
        #region Fields

        /// <summary>
        /// Stays false until a read result, the cached variable or a change event supplies a value.
        /// </summary>
        private bool _IsAPIEnabled = false;

        #endregion

        #region Constructor

        public IsAPICoilEnabled(string value, IDevice device, NLog.Logger logger)
            : base(value, device, logger)
        {

        }



        #endregion
        #region Methods
        public override void InitializeFeature()
        {
            if (_Device == null) return;

            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("enable_api"));


            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal }, itemCollection, (readResponse) =>
            {
                // The feature is marked initialized when the read answers, whether or not a value
                // came back. A null value leaves the flag unchanged.
                _IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && (readResponse.ResultCollection["enable_api"].Value != null))
                {
                    // Convert.ToBoolean turns any nonzero number into true: 1 gives true and 0
                    // gives false.
                    _IsAPIEnabled = Convert.ToBoolean(readResponse.ResultCollection["enable_api"].Value);
                }
            });

            IVariable API_enable = _Device.GetOrCreateVariable("enable_api");
            if (API_enable != null)
            {
                if (API_enable.Value != null)
                {
                    _IsAPIEnabled = Convert.ToBoolean(API_enable.Value);
                }

                // Later changes of the variable update the flag through OnValueChanged.
                API_enable.ValueChanged += OnValueChanged;
            }
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _IsAPIEnabled = Convert.ToBoolean(args.Value);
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

            // Both conditions must hold. A licensed device with enable_api off, or enable_api on
            // without the license, returns false. The name argument is not consulted.
            if (_Device.IsFeatureEnabled("IsAPIFeatureLicensed") && _IsAPIEnabled)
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
