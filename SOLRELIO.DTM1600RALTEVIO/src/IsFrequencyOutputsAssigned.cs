/*
 * Answers two questions about frequency output assignment. It combines device feature-set
 * expressions with the frequency output mode register. The register value arrives from the cached
 * variable, from an asynchronous read, and from change events, and all three write the same field.
 * "IsFrequencyOutputsAssigned" depends only on channel feature sets.
 * "IsFrequencyOutputSingleModeAssigned" also requires the mode to be 0.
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
    internal class IsFrequencyOutputsAssigned : FeatureBase
    {
        /// <summary>
        /// Stored after conversion to an unsigned 16-bit value, so a register value outside 0 to
        /// 65535 makes the conversion throw.
        /// </summary>
        private int FrequencyOutputModeValue;

        public IsFrequencyOutputsAssigned(string value, IDevice device, Logger logger)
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
            items.Add(new Data.Item("FrequencyOutputMode"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, items, (readResponse) =>
            {
                this._IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["FrequencyOutputMode"].Value != null)
                {
                    this.FrequencyOutputModeValue = Convert.ToUInt16(readResponse.ResultCollection["FrequencyOutputMode"].Value);
                }
            });

            IVariable variable = this._Device.GetOrCreateVariable("FrequencyOutputMode");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    this.FrequencyOutputModeValue = Convert.ToUInt16(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                this.FrequencyOutputModeValue = Convert.ToUInt16(args.Value);
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            if (this._Device == null)
            {
                return false;
            }

            // Channel B as both frequency output and secondary frequency output qualifies, and so
            // do channels D and C as frequency outputs together.
            if (name == "IsFrequencyOutputsAssigned")
            {
                if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput And IsChannelBSecondaryFrequencyOutput") ||
                _Device.IsFeatureSetMatch("IsChannelDFrequencyOutput And IsChannelCFrequencyOutput"))
                {
                    return true;
                }
            }
            // The field starts at 0, so this mode check passes before any read or change event has
            // delivered a value. For example, with channels B and C as frequency outputs and mode
            // 0, the result is true. With mode 1, it is false.
            if (name == "IsFrequencyOutputSingleModeAssigned" && this.FrequencyOutputModeValue == 0)
            {
                if (_Device.IsFeatureSetMatch("IsChannelBFrequencyOutput And IsChannelCFrequencyOutput") ||
                _Device.IsFeatureSetMatch("IsChannelDFrequencyOutput And IsChannelCFrequencyOutput"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
