/*
 * Reports whether the sensor is a straight tube, based on the sensor type code register. The
 * initial cached value, the asynchronous read result, and each change event all turn the code into
 * one boolean. The text "True" or "False" gives that flag, and otherwise only "1" counts as true.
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
    internal class IsStraightTubeSensor : FeatureBase
    {
        /// <summary>
        /// False until a code arrives; the device is not checked when the value is returned.
        /// </summary>
        private bool _IsstrightTube;

        public IsStraightTubeSensor(string value, IDevice device, Logger logger) : base(value, device, logger)
        {

        }

        public override void InitializeFeature()
        {
            if (_Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Data.Item("SensorTypeCode"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, items, (readResponse) =>
            {
                this._IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["SensorTypeCode"].Value != null)
                {
                    // For example, a code of 1 or the text "True" sets the flag, while 2 or "0"
                    // clears it.
                    this._IsstrightTube = IsStraightTubeCode(readResponse.ResultCollection["SensorTypeCode"].Value);
                }
            });

            IVariable variable = this._Device.GetOrCreateVariable("SensorTypeCode");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    this._IsstrightTube = IsStraightTubeCode(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        /// <summary>
        /// Reads the code the same way as the change events below: "True" or "False" text gives
        /// that flag, otherwise only "1" is true.
        /// </summary>
        private static bool IsStraightTubeCode(object code)
        {
            string text = code.ToString();
            bool parsedFlag = false;
            return bool.TryParse(text, out parsedFlag) ? parsedFlag : text == "1";
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // The value is first set from the "1" test, then replaced when the text parses as
                // a boolean, so "True" still gives true.
                this._IsstrightTube = args.Value.ToString() == "1" ? true : false;
                bool b = false;
                if (bool.TryParse(args.Value.ToString(), out b))
                {
                    this._IsstrightTube = b;
                }
            }
        }
        public bool IsFeatureEnabled(string name)
        {
            return this._IsstrightTube;
        }
    }
}
