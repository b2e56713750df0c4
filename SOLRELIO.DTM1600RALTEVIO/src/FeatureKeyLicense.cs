/*
 * Tracks two 32-bit license codes for the device, one temporary and one permanent, and answers
 * feature queries by testing one bit in each. InitializeFeature adds to one asynchronous read each
 * license item whose tag the device configuration defines. It then copies any value already held
 * in the device variables of the same names and subscribes to their changes. The read callback and
 * both change handlers write the same two fields, so whichever arrives last decides the code.
 * IsFeatureEnabled maps a feature name to one bit and reports true when either code has that bit
 * set.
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
    class FeatureKeyLicense : FeatureBase, IFeature
    {
        #region Fields

        /// <summary>
        /// Permanent code read from the FeatureKeyCodePermanentLicense item. It stays 0 until a
        /// read result, a cached variable value or a change event supplies one, so every bit test
        /// on it fails until then.
        /// </summary>
        private uint _PermanentLicenseCode;
        /// <summary>
        /// Temporary code read from the FeatureKeyCodeLicense item, filled by the same three paths
        /// as the permanent code.
        /// </summary>
        private uint _TemporaryLicenseCode;
        private uint _IsAPICoilEnabled;

        private uint _FeatureKey;
        /// <summary>
        /// Logger created for this class name and used for the debug traces below, apart from the
        /// logger handed to the base constructor.
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor



        /// <summary>
        /// Hands everything to FeatureBase and touches no device, so both codes stay 0 until
        /// InitializeFeature runs.
        /// </summary>
        public FeatureKeyLicense(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {

        }



        #endregion

        #region Methods
        public override void InitializeFeature()
        {
            // Without a device nothing is read or subscribed, and _IsInitialized keeps whatever
            // value it had.
            if (_Device == null) return;

            // Only items whose tag the configuration defines are added, so a device that defines
            // just one license item still reads that one.
            ItemCollection itemCollection = new ItemCollection();

            //Register the temporary license code.
            if (_Device.FDADeviceConfiguration.GetDataItemTag("FeatureKeyCodeLicense") != null)
            {
                itemCollection.Add(new Item("FeatureKeyCodeLicense"));
            }

            //Register the permanent license code.
            if (_Device.FDADeviceConfiguration.GetDataItemTag("FeatureKeyCodePermanentLicense") != null)
            {
                itemCollection.Add(new Item("FeatureKeyCodePermanentLicense"));
            }

            // With neither item configured, the feature is marked initialized at once and returns
            // before the variable subscriptions below. Both codes then stay 0 and every name
            // reports false.
            if (itemCollection.Count == 0)
            {
                _IsInitialized = true;
                return;
            }

            // The read is only started here. Its callback can run after the variable values below
            // have been copied, and then its result overwrites them.
            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal }, itemCollection, (readResponse) =>
            {
                // Initialization is flagged as soon as the read answers, even when the response is
                // null or empty and no code changes.
                _IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && (readResponse.ResultCollection.Count > 0))
                {
                    // Runs only for a non-empty result collection; UpdateResult still checks for
                    // each item separately.
                    UpdateResult(readResponse.ResultCollection);

                    _Log.Debug("Initailize in FeatureKeyLicense ");
                }
            });

            // Copying a value the variable already holds gives the field a value before the
            // asynchronous read completes.
            IVariable featureKeyCodeLicenseContainer = _Device.GetOrCreateVariable("FeatureKeyCodeLicense");
            if (featureKeyCodeLicenseContainer != null)
            {
                if (featureKeyCodeLicenseContainer.Value != null)
                {
                    _TemporaryLicenseCode = Convert.ToUInt32(featureKeyCodeLicenseContainer.Value);
                }

                // Keeps the temporary code in step with later changes of the variable for the life
                // of this object.
                featureKeyCodeLicenseContainer.ValueChanged += featureKeyCodeLicenseContainer_ValueChanged;
            }

            IVariable featureKeyPermanentCodeLicenseContainer = _Device.GetOrCreateVariable("FeatureKeyCodePermanentLicense");
            if (featureKeyPermanentCodeLicenseContainer != null)
            {
                if (featureKeyPermanentCodeLicenseContainer.Value != null)
                {
                    _PermanentLicenseCode = Convert.ToUInt32(featureKeyPermanentCodeLicenseContainer.Value);
                }

                featureKeyPermanentCodeLicenseContainer.ValueChanged += featureKeyCodePermanentLicenseContainer_ValueChanged;
            }
        }

        /// <summary>
        /// A null argument or null value is ignored, so the last known code is kept.
        /// </summary>
        void featureKeyCodeLicenseContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _TemporaryLicenseCode = Convert.ToUInt32(args.Value);
            }
        }

        void featureKeyCodePermanentLicenseContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _PermanentLicenseCode = Convert.ToUInt32(args.Value);
            }
        }

        /// <summary>
        /// Each code is replaced only if the response contains its item, so a response with one
        /// item leaves the other code untouched.
        /// </summary>
        private void UpdateResult(ItemValueResultCollection dataCollection)
        {
            if (dataCollection.Contains("FeatureKeyCodeLicense"))
            {
                var itemValue = dataCollection["FeatureKeyCodeLicense"];
                _TemporaryLicenseCode = Convert.ToUInt32(itemValue.Value);
            }

            if (dataCollection.Contains("FeatureKeyCodePermanentLicense"))
            {
                var itemValue = dataCollection["FeatureKeyCodePermanentLicense"];
                _PermanentLicenseCode = Convert.ToUInt32(itemValue.Value);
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
            // A name that matches no case falls through the switch and returns false.
            bool isEnabled = false;

            switch (name)
            {
                case "IsChannelBLicensed":
                    // Each case ANDs one mask with both codes and is true if either result is
                    // nonzero. For example, temporary 0x00020001 AND 0x00020000 gives 0x00020000,
                    // which is greater than 0, so the result is true even when the permanent code
                    // is 0.
                    isEnabled = ((_TemporaryLicenseCode & 0x00020000) > 0 || (_PermanentLicenseCode & 0x00020000) > 0);
                    break;
                case "IsCustodyTransferLicensed":
                // Both names test the same bit, so they always give the same answer.
                case "IsCustodyTransferFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000001) > 0 || (_PermanentLicenseCode & 0x00000001) > 0);
                    break;
                case "IsAPIFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000008) > 0 || (_PermanentLicenseCode & 0x00000008) > 0);
                    break;
                case "IsCMFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000010) > 0 || (_PermanentLicenseCode & 0x00000010) > 0);
                    break;
                case "IsDiscreteBatchFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000020) > 0 || (_PermanentLicenseCode & 0x00000020) > 0);
                    break;
                case "IsMeterVerificationFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000800) > 0 || (_PermanentLicenseCode & 0x00000800) > 0);
                    break;
                case "IsFuelEfficiencyFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00008000) > 0 || (_PermanentLicenseCode & 0x00008000) > 0);
                    break;
                case "IsTBRFeatureLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000100) > 0 || (_PermanentLicenseCode & 0x00000100) > 0);
                    break;
                case "IsAPMPVRLiquidLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000400) > 0 || (_PermanentLicenseCode & 0x00000400) > 0);
                    break;
                case "IsAPMTMRGasLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00001000) > 0 || (_PermanentLicenseCode & 0x00001000) > 0);
                    break;
                case "IsGasLinearizationLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000002) > 0 || (_PermanentLicenseCode & 0x00000002) > 0);
                    break;
                case "IsAPMManualOnlyLicensed":
                    isEnabled = ((_TemporaryLicenseCode & 0x00000080) > 0 || (_PermanentLicenseCode & 0x00000080) > 0);
                    break;

            }

            // Every query is logged with its result, including names no case handles.
            _Log.Debug(" Is Feature Enabled for " + name + " result : " + isEnabled.ToString());
            return isEnabled;
        }
        #endregion
        #region IFeature Members

        /// <summary>
        /// The explicit IFeature members forward to FeatureBase, so the interface and the base
        /// class share one initialization flag and one set of FeatureChanged subscribers.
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
