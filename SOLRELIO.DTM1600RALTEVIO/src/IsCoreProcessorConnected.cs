/*
 * Reports which kind of core processor is attached, based on the device type code register. The
 * code is stored in one field. That field is set from the current variable value, from the result
 * of an asynchronous read, and from later change events; whichever runs last sets the value.
 * IsFeatureEnabled compares the stored code with fixed codes for three feature names.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class IsCoreProcessorConnected : FeatureBase
    {
        /// <summary>
        /// It holds 0 until a value arrives, and 0 matches none of the checked codes, so every name
        /// reports false.
        /// </summary>
        private int attachedCoreTypeCode;
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        public IsCoreProcessorConnected(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {
        }

        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Data.Item("DeviceTypeCodeForAttachedCore"));

            // The read is started but not awaited; the lines after it run before the callback
            // fires.
            _Device.ReadAsync(new OperationContext { Priority = 0 }, items, (readResponse) =>
            {
                this._IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["DeviceTypeCodeForAttachedCore"].Value != null)
                {
                    this.UpdateResult(readResponse.ResultCollection);
                }
            });

            // The handler is attached right after the read is issued, without waiting for the read
            // to complete, and the current value is taken now if one is already cached.
            IVariable variable = this._Device.GetOrCreateVariable("DeviceTypeCodeForAttachedCore");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    this.attachedCoreTypeCode = Convert.ToInt32(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                this.attachedCoreTypeCode = Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// A conversion failure is logged and the previous code is kept.
        /// </summary>
        private void UpdateResult(ItemValueResultCollection itemValueResultCollection)
        {
            try
            {
                if (itemValueResultCollection.Contains("DeviceTypeCodeForAttachedCore"))
                {
                    var varresult = itemValueResultCollection["DeviceTypeCodeForAttachedCore"];
                    if (varresult != null && varresult.Value != null)
                    {
                        this.attachedCoreTypeCode = Convert.ToInt32(varresult.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Exception Captured in DeviceTypeCodeForAttachedCore" + ex?.ToString());
            }
        }

        /// <summary>
        /// "IsCoreProcessorConnected" accepts code 40 or 50, "IsEnhancedCoreProcessorConnected"
        /// accepts only 50, and "IsCPConnected" accepts only 40. For example, code 50 makes the
        /// first two true and the third false. Any other name gives false.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            if (name == "IsCoreProcessorConnected")
            {
                if (this.attachedCoreTypeCode == 40)
                {
                    return true;
                }
                if (this.attachedCoreTypeCode == 50)
                {
                    return true;
                }
                return false;
            }
            if (name == "IsEnhancedCoreProcessorConnected" && this.attachedCoreTypeCode == 50)
            {
                return true;
            }
            if (name == "IsCPConnected" && this.attachedCoreTypeCode == 40)
            {
                return true;
            }
            return false;
        }
    }
}
