/*
 * Shows a version number divided by 10 with one decimal, falling back to the value's own text when
 * it is not numeric.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class TwoDecimalSoftwareVersionFormatter : FormatterBase, IValueFormatter
    {
        public TwoDecimalSoftwareVersionFormatter(ILogger logger)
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
                    // Example: 25 gives 2.5 and 123 gives 12.3; an empty or null value skips
                    // conversion.
                    return string.Format("{0:0.0}", Convert.ToDouble(value) / 10);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("TwoDecimalSoftwareVersionFormatter : Exception Captured", ex);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
