/*
 * Maps a value whose text is empty to the device's localized EmptyID string; any other value
 * passes through as text, and null gives an empty string.
 */
using SOLRELIO.Util;
using System;
using System.Text;

namespace SOLRELIO.Localization
{
    public class OrionProductCodeFormatter : FormatterBase, IValueFormatter
    {
        public OrionProductCodeFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        string formatedValue = string.Empty;
        public string Format(object value, string formatString)
        {

            try
            {
                // Only a non-null value with empty text reaches the lookup; if Device is null the
                // exception is logged and the empty text is returned.
                if (value != null && string.IsNullOrEmpty(value.ToString()))
                {
                    formatedValue = Device.ResourceProvider.GetString("EmptyID");
                    return formatedValue;

                }
            }
            catch (Exception ex)
            {
                _Log.Exception("OrionProductCodeFormatter Exception captured", ex);
            }

            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
