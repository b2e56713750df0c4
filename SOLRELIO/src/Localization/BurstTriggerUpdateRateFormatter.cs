/*
 * Converts a numeric reading to text by dividing it by 32 and then by 1000, shown with three
 * decimals.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class BurstTriggerUpdateRateFormatter : FormatterBase, IValueFormatter
    {
        public BurstTriggerUpdateRateFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Kept between calls, so an unparsable or null value returns the previous call's result,
        /// or empty on the first call.
        /// </summary>
        string formatedValue = string.Empty;
        public string Format(object value, string formatString)
        {
            try
            {
                float result;

                if (value != null && float.TryParse(value.ToString(), out result))
                {
                    // Example: 32000 gives 1000, then 1, shown as 1.000.
                    result = result / 32 * 1 / 1000;
                    formatedValue = string.Format("{0:0.000}", result);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("BurstTriggerUpdateRateFormatter : Failed to format the value in SensorFailureTimeoutFormatter", ex);
                formatedValue = value.ToString();
            }
            return formatedValue;
        }
    }
}
