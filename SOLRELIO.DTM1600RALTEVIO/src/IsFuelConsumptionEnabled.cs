/*
 * Reports whether fuel consumption is enabled. This requires both the device's fuel efficiency
 * license feature and the enable flag register. The flag field is fed by the cached variable
 * value, by an asynchronous read, and by change events. The license is checked through the device
 * on each call.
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
    internal class IsFuelConsumptionEnabled : FeatureBase
    {
        /// <summary>
        /// It stays false until a value arrives, so the feature reports disabled before the first
        /// read.
        /// </summary>
        private bool isFuelConsumptionEnabled;

        public IsFuelConsumptionEnabled(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {
        }

        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                return;
            }

            Data.ItemCollection items = new Data.ItemCollection();
            items.Add(new Data.Item("EnableFuelConsumption"));

            // Convert.ToBoolean accepts numbers, where any nonzero value is true, and the strings
            // "True" or "False". Other text throws inside this callback.
            _Device.ReadAsync(new OperationContext { Priority = 0 }, items, (readResponse) =>
            {
                this._IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["EnableFuelConsumption"].Value != null)
                {
                    this.isFuelConsumptionEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableFuelConsumption"].Value);
                }
            });

            IVariable variable = this._Device.GetOrCreateVariable("EnableFuelConsumption");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    this.isFuelConsumptionEnabled = Convert.ToBoolean(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                this.isFuelConsumptionEnabled = Convert.ToBoolean(args.Value);
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            if (this._Device == null)
            {
                return false;
            }

            // Both conditions must hold: a licensed device with the flag cleared, or a set flag
            // without the license, gives false.
            if (_Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && isFuelConsumptionEnabled)
            {
                return true;
            }
            return false;
        }
    }
}
