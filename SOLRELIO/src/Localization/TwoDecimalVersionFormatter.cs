/*
 * Divides a numeric value by 10 and shows one decimal, e.g. 25 as 2.5; null gives empty.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    class TwoDecimalVersionFormatter : FormatterBase, IValueFormatter
    {
        public TwoDecimalVersionFormatter(ILogger logger)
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
                    string retString = string.Format("{0:0.0}", Convert.ToDouble(value) / 10);

                    return retString;
                }
            }
            catch (Exception)
            { }
            // Conversion errors are swallowed without logging and end here, returning the value's
            // original text.
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
