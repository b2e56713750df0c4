/*
 * Converts an unsigned count to a delay by multiplying by 0.000125 and dividing by 4, returned as
 * default double text.
 */
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class RetryTimeFormatter : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// Kept between calls, so an unparsable or negative value returns the last successful
        /// result, or empty before any.
        /// </summary>
        string formatedValue = string.Empty;
        public RetryTimeFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public string Format(object value, string formatString)
        {
            try
            {
                uint result;
                bool boolResult = uint.TryParse(value.ToString(), out result);

                if (boolResult)
                {
                    // Example: 8000 gives 1, then 0.25.
                    double calMasterRetrydelay = result * 0.000125 / 4;
                    formatedValue = calMasterRetrydelay.ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("PrecisionFormatter :: Initialize: Exception Captured", ex);
            }
            return formatedValue;
        }
    }
}
