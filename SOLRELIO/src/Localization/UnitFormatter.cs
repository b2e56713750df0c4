/*
 * Reduces a unit text to the part before its first slash, such as m/s to m; null, empty or failing
 * input gives an empty string.
 */
using SOLRELIO.Localization;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class UnitFormatter : FormatterBase, IValueFormatter
    {
        public UnitFormatter(ILogger logger)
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
                    string printValue = value.ToString();
                    if (!string.IsNullOrEmpty(printValue))
                    {
                        // Empty pieces are dropped, so /s yields s, and a bare / leaves no pieces
                        // and throws, which is logged and gives empty.
                        string[] valuesSplited = printValue.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        if (!string.IsNullOrEmpty(valuesSplited[0]))
                        {
                            return valuesSplited[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception(string.Format("PrecisionFormatter :: Initialize: Terminal Image Could not found"), ex);
            }
            return string.Empty;
        }
    }
}
