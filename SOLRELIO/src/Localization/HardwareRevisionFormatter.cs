/*
 * Passes revision values through as text, except that a value whose text is 0 becomes the device's
 * localized NotAvailable string.
 */
using SOLRELIO.Util;
using System;
using System.Text;

namespace SOLRELIO.Localization
{
    class HardwareRevisionFormatter : FormatterBase, IValueFormatter
    {
        public HardwareRevisionFormatter(ILogger logger)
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
                    if (value.ToString() == "0")
                    {
                        // Needs Device set; if it is null or the lookup throws, the exception is
                        // logged and the text 0 is returned instead.
                        return Device.ResourceProvider.GetString("NotAvailable");
                    }
                    return value.ToString();
                }

            }
            catch (Exception ex)
            {
                _Log.Exception("HardwareRevisionFormatter Exception Captured", ex);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
