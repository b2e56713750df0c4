/*
 * Reformats a value whose text parses as a date using the given .NET date format string; null
 * gives empty, and an empty format or unparsable text returns the value's own text.
 */
using System;
using SOLRELIO.Util;

namespace SOLRELIO.Localization
{
    public class DateFormatter : FormatterBase, IValueFormatter
    {
        public DateFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public string Format(object value, string formatString)
        {
            if (value == null)
                return string.Empty;

            string formattedString = value.ToString();
            if (string.IsNullOrEmpty(formatString))
                return value.ToString();

            DateTime dtdata;
            bool result;

            // Parses with the current culture's date rules.
            result = DateTime.TryParse(formattedString, out dtdata);

            if (result)
            {
                formattedString = dtdata.ToString(formatString);
            }

            return formattedString;
        }
    }
}
