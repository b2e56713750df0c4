using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRELIO.Localization
{
    public class PrecisionFormatter : FormatterBase, IValueFormatter
    {
        public PrecisionFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Device and its FDADeviceConfiguration must both be set, or this throws. Precision
        /// variables are read in the background at low priority so that Format can later find their
        /// values.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            List<string> variableList = this.Device.FDADeviceConfiguration.GetPrecisionVariables();

            ItemCollection itemCollection = new ItemCollection();
            foreach (string variable in variableList)
            {
                // This checks by name against a collection of Item objects. Whether it catches
                // duplicates depends on how ItemCollection.Contains matches.
                if (!itemCollection.Contains(variable))
                {
                    itemCollection.Add(new Item(variable));
                }
            }

            Device.ReadAsync(new OperationContext { Priority = OperationPriority.BelowNormal },
                itemCollection,
                delegate(ReadResponse readResponse)
                {
                    if (readResponse != null && StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Debug("PrecisionFormatter :: Initialize: Precision Formatter read");
                    }
                });
        }
        /// <summary>
        /// This function will create String based on Precision defined on Device
        /// 
        /// 
        /// </summary>
        /// <param name="value">Float Value which needs to be converted</param>
        /// <param name="precisionVariable">Precision string variable has Precision information</param>
        /// <returns>String after Being Converted into precision defined by Precision variable,
        /// if Precision variable is empty, returns value which is passed.</returns>
        public string Format(object value, string precisionVariable)
        {
            string returnString = "";

            if (value == null)
            {
                return "";
            }
            if (string.IsNullOrEmpty(precisionVariable))
            {
                return value.ToString();
            }

            // When the variable has no value yet, for example because the background read has not
            // finished, the value falls back to two decimals.
            var variable = this.Device.GetOrCreateVariable(precisionVariable);
            if (variable != null && variable.Value != null)
            {
                // The value must fit in Int16, or Convert throws.
                int precisionValue = Convert.ToInt16(variable.Value);
                string precisionFormatter = GetPrecision(precisionValue);

                returnString = SOLRELIOUtility.FormatFloat(value, precisionFormatter, _Log);
            }
            else
            {
                returnString = SOLRELIOUtility.FormatFloat(value, "0.00", _Log);
            }
            return returnString;
        }
        /// <summary>
        /// This Method returns String Data based on Precision which is passed.
        /// </summary>
        /// <param name="precisionValue"></param>
        /// <returns> returns converted string according to precision
        /// String appended with Zero is appended until precision is nearest.</returns>
        private string GetPrecision(int precisionValue)
        {
            string returnData = "0.00000";
            if (precisionValue == 0)
            {
                returnData = "0";
            }
            else if (precisionValue == 1)
            {
                returnData = "0.0";
            }
            else if (precisionValue == 2)
            {
                returnData = "0.00";
            }
            else if (precisionValue == 3)
            {
                returnData = "0.000";
            }
            else if (precisionValue == 4)
            {
                returnData = "0.0000";
            }
            else
            {
                returnData = "0.00000";
            }
            return returnData;

        }
    }
}
