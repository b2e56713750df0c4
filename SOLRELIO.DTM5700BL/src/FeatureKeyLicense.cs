/*
 * Keeps two license bitmasks, one temporary and one permanent, taken from the device, and answers
 * named license queries by testing one bit in each. Read asks the device asynchronously for
 * whichever of the two license tags its configuration defines. The callback flags the feature
 * initialized and announces it, copies any returned values, then InitializeFeatureVariables reads
 * the device variables and subscribes to their changes so the masks follow later updates.
 * IsFeatureEnabled ORs the two masks per bit, so a feature counts as licensed when either mask
 * carries its bit.
 */
#region Using Statements
using System;
using System.Linq;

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
    class FeatureKeyLicense : FeatureBase
    {
        #region Class Member Declarations
        /// <summary>
        /// Bitmask set from FeatureKeyCodePermanentLicense; it stays zero until a read response,
        /// the variable or a change event supplies a value.
        /// </summary>
        private uint _PermanentLicenseCode;
        /// <summary>
        /// Bitmask set from FeatureKeyCodeLicense, kept apart from the permanent one so that either
        /// mask can grant a feature on its own.
        /// </summary>
        private uint _TemporaryLicenseCode;
        private uint _IsAPICoilEnabled;
        private uint _FeatureKey;
        #endregion

        #region Constructor
        public FeatureKeyLicense(string name, string value, IDevice device, ILogger logger)
            : base(name, device, logger)
        {
        }
        #endregion

        #region Overriden Methods

        public override void Read()
        {
            // Without a device nothing is read and this call does not flag the feature
            // initialized.
            if (_Device == null)
            {
                return;
            }

            // Only tags that the device configuration defines are requested, so a device lacking
            // one license tag still gets the other one read.
            ItemCollection items = new ItemCollection();
            if (_Device.FDADeviceConfiguration.GetDataItemTag("FeatureKeyCodeLicense") != null)
            {
                items.Add(new Item("FeatureKeyCodeLicense"));
            }
            if (_Device.FDADeviceConfiguration.GetDataItemTag("FeatureKeyCodePermanentLicense") != null)
            {
                items.Add(new Item("FeatureKeyCodePermanentLicense"));
            }
            // With neither tag defined, the feature is marked initialized and returns without a
            // read, an initialized event or any subscription. Both masks then stay zero and every
            // query answers false.
            if (items.Count == 0)
            {
                _IsInitialized = true;
                return;
            }

            // The masks are set only inside this callback, so queries made before it runs see
            // zero.
            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Synchronous }, items, delegate(ReadResponse readResponse)
            {
                // Initialization is flagged and announced before the response values are copied,
                // so listeners that query at once still see the earlier masks.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
                if (readResponse != null)
                {
                    if (readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Count > 0)
                        {
                            // Only a non-empty result collection is copied; UpdateResult itself
                            // checks for each tag.
                            UpdateResult(readResponse.ResultCollection);
                            _Log.Debug("Initailize in FeatureKeyLicense");
                        }
                    }
                }
                // Runs even when the response is null, and after UpdateResult, so a non-null
                // variable value replaces the value just read.
                InitializeFeatureVariables();
            });
        }

        /// <summary>
        /// Gets or creates both variables whether or not the configuration defines their tags,
        /// takes their current values and hooks their change events. Convert.ToUInt32 throws on
        /// negative or non-numeric values.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            IVariable variable = _Device.GetOrCreateVariable("FeatureKeyCodeLicense");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    _TemporaryLicenseCode = Convert.ToUInt32(variable.Value);
                }

                variable.ValueChanged += new ValueChangedDelegate(featureKeyCodeLicenseContainer_ValueChanged);
            }

            IVariable variable1 = _Device.GetOrCreateVariable("FeatureKeyCodePermanentLicense");
            if (variable1 != null)
            {
                if (variable1.Value != null)
                {
                    _PermanentLicenseCode = Convert.ToUInt32(variable1.Value);
                }

                variable1.ValueChanged += new ValueChangedDelegate(featureKeyCodePermanentLicenseContainer_ValueChanged);
            }
        }

        /// <summary>
        /// Replaces the whole temporary mask with the new value; a null value keeps the previous
        /// mask.
        /// </summary>
        void featureKeyCodeLicenseContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (args.Value != null))
            {
                _TemporaryLicenseCode = Convert.ToUInt32(args.Value);
            }
        }

        /// <summary>
        /// Works the same way as the temporary handler, but for the permanent mask.
        /// </summary>
        void featureKeyCodePermanentLicenseContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (args.Value != null))
            {
                _PermanentLicenseCode = Convert.ToUInt32(args.Value);
            }
        }

        /// <summary>
        /// Copies each license tag present in the read result into its mask; an absent tag leaves
        /// its mask unchanged. Example: a result holding only FeatureKeyCodeLicense = 9 sets the
        /// temporary mask to 0x9 and keeps the permanent one as it was.
        /// </summary>
        private void UpdateResult(ItemValueResultCollection dataCollection)
        {
            if (dataCollection.Contains("FeatureKeyCodeLicense"))
            {
                ItemValueResult _itemResult = (ItemValueResult)dataCollection["FeatureKeyCodeLicense"];
                _TemporaryLicenseCode = Convert.ToUInt32(_itemResult.Value);
            }
            if (dataCollection.Contains("FeatureKeyCodePermanentLicense"))
            {
                ItemValueResult _itemResult = (ItemValueResult)dataCollection["FeatureKeyCodePermanentLicense"];
                _PermanentLicenseCode = Convert.ToUInt32(_itemResult.Value);
            }
        }

        /// <summary>
        /// Looks up the bit for the given name and returns true when that bit is set in either
        /// mask; a name not in the switch returns false. Example: with temporary 0x9 and permanent
        /// 0x0, IsAPIFeatureLicensed tests 0x9 &amp; 0x008 = 0x8 and returns true.
        /// IsCMFeatureLicensed tests 0x9 &amp; 0x010 = 0 and 0x0 &amp; 0x010 = 0, so it returns
        /// false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            bool result = false;

            switch (name)
            {
                // Channel flags sit in bits 16 to 20 (0x010000 to 0x100000), above all the feature
                // flags tested below.
                case "IsChannelALicensed":
                    {
                        //0x010000 Flow Channel A
                        result = ((_TemporaryLicenseCode & 0x010000) != 0 || (_PermanentLicenseCode & 0x010000) != 0) ? true : false;
                        break;
                    }
                case "IsChannelBLicensed":
                    {
                        //0x020000 Flow Channel B
                        result = ((_TemporaryLicenseCode & 0x020000) != 0 || (_PermanentLicenseCode & 0x020000) != 0) ? true : false;
                        break;
                    }
                case "IsChannelCLicensed":
                    {
                        //0x040000 Flow Channel C
                        result = ((_TemporaryLicenseCode & 0x040000) != 0 || (_PermanentLicenseCode & 0x040000) != 0) ? true : false;
                        break;
                    }
                case "IsChannelDLicensed":
                    {
                        //0x080000 Flow Channel D
                        result = ((_TemporaryLicenseCode & 0x080000) != 0 || (_PermanentLicenseCode & 0x080000) != 0) ? true : false;
                        break;
                    }
                case "IsChannelELicensed":
                    {
                        //0x100000 Flow Channel E
                        result = ((_TemporaryLicenseCode & 0x100000) != 0 || (_PermanentLicenseCode & 0x100000) != 0) ? true : false;
                        break;
                    }
                case "IsCustodyTransferLicensed":
                    {
                        //0x000001 Custody Transfer
                        result = ((_TemporaryLicenseCode & 0x001) != 0 || (_PermanentLicenseCode & 0x001) != 0) ? true : false;
                        break;
                    }
                case "IsAPIFeatureLicensed":
                    {
                        //0x000008 API
                        result = ((_TemporaryLicenseCode & 0x008) != 0 || (_PermanentLicenseCode & 0x008) != 0) ? true : false;
                        break;
                    }
                case "IsCMFeatureLicensed":
                    {
                        //0x000010 Concentration Measurement
                        result = ((_TemporaryLicenseCode & 0x010) != 0 || (_PermanentLicenseCode & 0x010) != 0) ? true : false;
                        break;
                    }
                case "IsDiscreteBatchFeatureLicensed":
                    {
                        //0x000020 Discrete Batch
                        result = ((_TemporaryLicenseCode & 0x020) != 0 || (_PermanentLicenseCode & 0x020) != 0) ? true : false;
                        break;
                    }
                case "IsMeterVerificationFeatureLicensed":
                    {
                        //0x000800 Meter Verification
                        result = ((_TemporaryLicenseCode & 0x800) != 0 || (_PermanentLicenseCode & 0x800) != 0) ? true : false;
                        break;
                    }
                // Bit 0x100 is also tested by IsAPMSingleLiquidLicensed, so the two names give the
                // same answer.
                case "IsTBRFeatureLicensed":
                    {
                        //0x000100
                        result = ((_TemporaryLicenseCode & 0x100) != 0 || (_PermanentLicenseCode & 0x100) != 0) ? true : false;
                        break;
                    }
                case "IsFuelEfficiencyFeatureLicensed":
                    {
                        //0x008000 Fuel Efficiency
                        result = ((_TemporaryLicenseCode & 0x8000) != 0 || (_PermanentLicenseCode & 0x8000) != 0) ? true : false;
                        break;
                    }
                // Tests the same bit 0x001 as IsCustodyTransferLicensed, so either name gives the
                // same answer.
                case "IsCustodyTransferFeatureLicensed":
                    {
                        //0x000001 Custody Transfer
                        result = ((_TemporaryLicenseCode & 0x001) != 0 || (_PermanentLicenseCode & 0x001) != 0) ? true : false;
                        break;
                    }
                case "IsAPMSingleLiquidLicensed":
                    {
                        //0x000100
                        result = ((_TemporaryLicenseCode & 0x100) != 0 || (_PermanentLicenseCode & 0x100) != 0) ? true : false;
                        break;
                    }
                case "IsAPMNetOilLicensed":
                    {
                        //0x000400
                        result = ((_TemporaryLicenseCode & 0x400) != 0 || (_PermanentLicenseCode & 0x400) != 0) ? true : false;
                        break;
                    }
                case "IsAPMTMRGasLicensed":
                    {
                        //0x001000
                        result = ((_TemporaryLicenseCode & 0x1000) != 0 || (_PermanentLicenseCode & 0x1000) != 0) ? true : false;
                        break;
                    }
            }
            // Every query is logged with its name and answer, including names the switch does not
            // know.
            _Log.Debug(" Is Feature Enabled for " + name + " result : " + result.ToString());
            return result;
        }
        #endregion
    }
}
