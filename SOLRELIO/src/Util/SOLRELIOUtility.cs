/*
 * Formats a numeric value for display. A value that parses as a double, given a non-empty format
 * string, is rounded to five decimals and formatted with that string. The exception is a number
 * whose default text is in exponent form and lies outside a small band near 1e-5 to 9e-5; that
 * number is written in nine-digit exponent notation. With an empty format string, the float branch
 * uses a fixed five-decimal format instead. Text that parses as neither comes back unchanged, and
 * null gives null.
 */
using System;

namespace SOLRELIO.Util
{
    /// <summary>
    /// SOLRELIOUtility.cs
    /// </summary>
    public class SOLRELIOUtility
    {
        /// <summary>
        /// Static and replaced by each call, so it holds the logger from the latest call by any
        /// caller.
        /// </summary>
        private static ILogger _Log;
        public static string FormatFloat(object value, string formatString, ILogger logger)
        {
            _Log = logger;
            try
            {
                // A null formatString throws NullReferenceException here. The catch then logs it
                // and returns the value's text unformatted.
                if (value != null && !string.IsNullOrEmpty(formatString.ToString()))
                {
                    string result = string.Empty;
                    double number;
                    if (double.TryParse(value.ToString(), out number))
                    {
                        if (number.ToString().Contains("e") || number.ToString().Contains("E"))
                        {
                            // These bounds are the float values 1E-05f and 9E-05f used below,
                            // widened to double. For example, 4E-05 with "0.00000" gives
                            // "0.00004", while 1.5E-07 gives "1.500000000e-007".
                            if (number >= 9.999999747378752E-06 && number <= 9.000000136438757E-05)
                            {
                                return string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(number), 5));
                            }
                            result = number.ToString("e9");
                            return result;
                        }
                        result = string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(number), 5));
                        return result;
                    }
                }
                // Reached when the format string is empty or the value failed to parse as a
                // double.
                if (value != null)
                {
                    float floatNumber;
                    if (float.TryParse(value.ToString(), out floatNumber))
                    {
                        if (floatNumber.ToString().Contains("e") || floatNumber.ToString().Contains("E"))
                        {
                            return (floatNumber >= 1E-05f && floatNumber <= 9E-05f) ? string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(floatNumber), 5)) : floatNumber.ToString("e9");
                        }
                        return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                    }
                    return value.ToString();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception logException)
            {
                _Log.Exception("Error while formatting text", logException);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return null;
        }
    }
}
