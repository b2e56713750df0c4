/*
 * Strips from the value's text every character that is not a letter A-Z, a digit or a space, and
 * any s directly after a quote or apostrophe; if that throws, it logs and falls back to
 * five-decimal number formatting.
 */
using SOLRELIO.Util;
using System;
using System.Text.RegularExpressions;

namespace SOLRELIO.Localization
{
    public class AlphaNumericFormatter : FormatterBase, IValueFormatter
    {
        public AlphaNumericFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }


        public string Format(object value, string formatString)
        {

            try
            {
                // Example: Bob's car! becomes Bob car, since IgnoreCase keeps capitals and the
                // lookbehind also removes the s.
                Regex rgx = new Regex(@"(?:[^a-z0-9 ]|(?<=['""])s)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                String str = rgx.Replace(value.ToString(), String.Empty);
                

                return rgx.Replace(value.ToString(), String.Empty);
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }
            return string.Format("{0:0.00000}", Convert.ToDouble(value));
        }
    }
}
