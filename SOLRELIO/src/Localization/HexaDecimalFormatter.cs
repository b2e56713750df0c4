using SOLRELIO.Util;
using System;
using System.Text.RegularExpressions;

namespace SOLRELIO.Localization
{
    /// <summary>
    /// Formats a value as zero-padded hex in groups of two digits; the value must be an integer
    /// type for the X8 format to apply.
    /// </summary>
    public class HexaDecimalFormatter : FormatterBase ,IValueFormatter, IDisposable
    {
        ///<summary>
        ///string for Storing the final formatted value
        /// <para>NOTE: SOLRELIO only supports Hexadecimal string .It does not support floating point type values.</para>
        ///  <para> any floating point value passed to this formatter  will produce incorrect results.</para>
        /// </summary>
        private string formatedValue = string.Empty;

        #region CONSTRUCTORS
         /// <summary>
        ///  Hexadecimal Number
        /// </summary>
        /// <remarks></remarks>
        public HexaDecimalFormatter(ILogger logger) : base(logger)
        {
            _Log = logger;
        }
        #endregion
        /// <summary>
        ///   <para>Function used to format values </para>
        /// </summary>
        /// <param name="value">value or string to be formatted</param>
        /// <param name="formatString">formatting type</param>
        /// <returns>formatted value</returns>
        /// <remarks></remarks>
        public string Format(object value, string formatString)
        {
            #region SUPPORTED_FORMATS
            // HEX                               -->         00112233 AABB
            #endregion

            try
            {
                if (value != null)
                {
                    // format the hex string to fit the Width of display
                    // insert a space for every 4
                    string output = Regex.Replace(string.Format("{0:X8}", value), @"([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})", "$1 $2 $3 $4");
                    return output;
                }
            }
            catch (Exception ex)
            {
                 // A format error, such as a value that is not an integer type, lands here and
                 // falls through to plain ToString below.
                 _Log.Error("Exception Captured" + ex);
            }
            // Returns the unformatted text on failure and an empty string for null, so a caller
            // never receives null.
            if (value != null)
                return value.ToString();
            else
                return string.Empty;
        }
    }
}
