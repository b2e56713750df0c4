/*
 * Converts a seconds value to microsecond text: the value's text is parsed as a float, scaled by
 * one million and formatted with the caller's format string. When parsing fails or throws, a
 * non-empty value is instead shown as a double with five decimals, its raw text if that conversion
 * throws, and null otherwise.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class MicroSecFormatter : FormatterBase, IValueFormatter
    {
        public MicroSecFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public string Format(object value, string formatString)
        {

            // A null value throws at ToString here; the exception is caught and logged, and the
            // method then returns null.
            try
            {
                float result;
                if (float.TryParse(value.ToString(), out result))
                {
                    // Converts seconds to microseconds. For example, 0.000125 gives 125.
                    result = result * 1000000;
                    string retString = string.Format("{0:" + formatString + "}", result);
                    return retString;
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("MicroSecFormatter : Exception Captured", ex);
            }
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                try
                {
                    return string.Format("{0:0.00000}", Convert.ToDouble(value));
                }
                catch (Exception ex)
                {
                    _Log.Exception("MicroSecFormatter : Exception Captured", ex);
                    return value.ToString();
                }
            }
            return null;
        }
    }
}
