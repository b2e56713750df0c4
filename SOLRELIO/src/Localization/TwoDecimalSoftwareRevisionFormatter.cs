/*
 * Shows a revision number divided by 100 with two decimals, falling back to the value's own text
 * when it is not numeric.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class TwoDecimalSoftwareRevisionFormatter : FormatterBase, IValueFormatter
    {
        public TwoDecimalSoftwareRevisionFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Format("{0:0.00}", Convert.ToDouble(value) / 100);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("TwoDecimalSoftwareRevisionFormatter Exception Captured", ex);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
