using System;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class Contains the Logic for determining IsFuelConsumptionEnabled.
    /// </summary>
    internal class IsFuelConsumptionEnabled :FeatureBase
    {
        /// <summary>
        /// Defaults to false until a value is read.
        /// </summary>
        bool isFuelConsumptionEnabled;

        /// <summary>
        /// Constructor for feature IsFuelConsumptionEnabled.
        /// </summary>
        public IsFuelConsumptionEnabled(string name, string value, IDevice device, ILogger logger)
            :base( name, device, logger)
        {
        }

        /// <summary>
        /// Implements the abstract Read Method.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
                return;

            ItemCollection itemList = new ItemCollection();
            itemList.Add(new Item("EnableFuelConsumption"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, itemList,
            delegate(ReadResponse readResponse)
            {         
                if (readResponse != null &&
                   readResponse.ResultCollection != null &&
                   readResponse.ResultCollection["EnableFuelConsumption"].Value != null)
                {
                    // Convert.ToBoolean accepts numeric values as nonzero means true, and the
                    // strings "True" and "False", but it throws on a string such as "1".
                    isFuelConsumptionEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableFuelConsumption"].Value);
                }

                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });

            // The cached value gives a result before the async read completes, and the change
            // handler keeps it up to date afterwards.
            IVariable EnableFuelConsumptionContainer = _Device.GetOrCreateVariable("EnableFuelConsumption");
            if (EnableFuelConsumptionContainer != null)
            {
                if (EnableFuelConsumptionContainer.Value != null)
                {
                    isFuelConsumptionEnabled = Convert.ToBoolean(EnableFuelConsumptionContainer.Value);
                }

                EnableFuelConsumptionContainer.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        /// <summary>
        /// Event to update the Fuel Consumption flag
        /// </summary>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Change events are compared as text, so a value that renders as "1" or "True"
                // turns the flag on.
                isFuelConsumptionEnabled = (args.Value.ToString()=="1" ||
                    string.Equals(args.Value.ToString(), "True", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Implements the Abstract  IsFeatureEnabled Method.
        /// </summary>
        /// <returns>
        ///  returns a Boolean :- IsFuelConsumptionEnabled(converted boolean valuse of the read for "EnableFuelConsumption" item tag)
        /// </returns>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
                return false;

            // Both conditions are needed: the license feature and the device flag. If either is
            // false, the result is false.
            if (_Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && isFuelConsumptionEnabled)
                return true;
            else
                return false;
        }
    }
}
