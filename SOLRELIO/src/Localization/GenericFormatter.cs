/*
 * Returns the value's own text and ignores the format string; a null value gives an empty string,
 * as does a ToString that throws, after the exception is logged.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class GenericFormatter : FormatterBase, IValueFormatter
    {
        public GenericFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public string Format(object value, string formatString)
        {

            try
            {
                if (value != null)
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("GenericFormatter : Exception Captured", ex);
            }
            return string.Empty;

        }
    }
}
