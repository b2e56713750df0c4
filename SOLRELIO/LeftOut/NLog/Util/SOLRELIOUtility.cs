/*
 * Formats a value for display as a number. Text that parses as a double is rounded to five
 * decimals and formatted with the caller's format string, or written in nine-decimal exponent form
 * when its default text is already exponential. Otherwise a float parse is tried with a fixed
 * five-decimal format, and unparsable values come back as their own text. The logger argument
 * replaces the shared static _Log on every call.
 */
using System;
using System.Linq;
using NLog;

namespace SOLRELIO.Util
{
    public class SOLRELIOUtility
    {
        #region Specific methods

        public static string FormatFloat(object value, string formatString, Logger logger)
        {
            _Log = logger;

            try
            {
                if (value != null && !String.IsNullOrEmpty(formatString.ToString()))
                {
                    string retVal = string.Empty;
                    double parsDoubleVal;
                    bool dIsParsed = double.TryParse(value.ToString(), out parsDoubleVal);
                    if (dIsParsed)
                    {
                        // Example: 0.00005 prints by default as 5E-05 but lies inside the band, so
                        // it still gets formatString; 1E-07 lies outside and is returned as
                        // 1.000000000e-007.
                        if ((parsDoubleVal.ToString().Contains("e") || (parsDoubleVal.ToString().Contains("E"))))
                        {

                            if (parsDoubleVal >= 0.00001f && parsDoubleVal <= 0.00009f)
                                return String.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(parsDoubleVal), 5));
                            retVal = parsDoubleVal.ToString("e9");
                        }
                        else
                        {
                            retVal = String.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(parsDoubleVal), 5));
                        }
                        return retVal;
                    }
                }

                // Reached when formatString is empty or the value does not parse as a double. A
                // null formatString throws above and ends in the catch, which logs and returns the
                // value's text.
                if (value != null)
                {
                    float parsvalue;
                    bool isParsed = float.TryParse(value.ToString(), out parsvalue);
                    if (isParsed)
                    {
                        if ((parsvalue.ToString().Contains("e") || (parsvalue.ToString().Contains("E"))))
                        {
                            if (parsvalue >= 0.00001f && parsvalue <= 0.00009f)
                                return String.Format("{0:0.00000}", Math.Round(Convert.ToDouble(parsvalue), 5));
                            return parsvalue.ToString("e9");
                        }
                        return String.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                    }
                    return value.ToString();
                }
                return null;
            }
            catch (Exception e)
            {
                _Log.Error("Error while formatting text" + e.ToString());
            }
            if (value != null)
                return value.ToString();
            return null;
        }
        #endregion

        private static Logger _Log = LogManager.GetCurrentClassLogger();
    }
}
