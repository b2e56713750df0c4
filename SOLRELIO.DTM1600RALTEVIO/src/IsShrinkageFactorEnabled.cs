/*
 * Reports whether the shrinkage factor is enabled, taken directly from the flag register. The
 * value comes from the cached variable at start, from an asynchronous read, and from change
 * events. All three update one boolean, and IsFeatureEnabled returns it for any name.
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
    internal class IsShrinkageFactorEnabled : FeatureBase
    {
        /// <summary>
        /// It stays false until a read or change event supplies a value.
        /// </summary>
        private bool IsSFEnabled;

        public IsShrinkageFactorEnabled(string value, IDevice device, Logger logger)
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
            items.Add(new Data.Item("ShrinkageFactorCal"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, items, (readResponse) =>
            {
                this._IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["ShrinkageFactorCal"].Value != null)
                {
                    // A nonzero number or the text "True" sets the flag.
                    this.IsSFEnabled = Convert.ToBoolean(readResponse.ResultCollection["ShrinkageFactorCal"].Value);
                }
            });

            IVariable variable = this._Device.GetOrCreateVariable("ShrinkageFactorCal");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    this.IsSFEnabled = Convert.ToBoolean(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                this.IsSFEnabled = Convert.ToBoolean(args.Value);
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            if (this._Device == null)
            {
                return false;
            }

            // Returns false when there is no device, even if the flag was set earlier.
            if (this.IsSFEnabled)
            {
                return true;
            }
            return false;
        }
    }
}
