/*
 * Shows a version number with two decimals, dividing by 100 on a real device and by 10 when the
 * device's IsSimulation feature is on; failures fall back to the value's text.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
    public class ThreeDecimalVersionFormatter : FormatterBase, IValueFormatter
    {
        public ThreeDecimalVersionFormatter(ILogger logger)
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
                    // Example: 123 gives 1.23 normally and 12.30 in simulation. Device must be
                    // set, otherwise the exception is logged and raw text returned.
                    if (Device.IsFeatureEnabled("IsSimulation"))
                        return string.Format("{0:0.00}", Convert.ToDouble(value) / 10);
                    else
                        return string.Format("{0:0.00}", Convert.ToDouble(value) / 100);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("ThreeDecimalVersionFormatter Exception Captured", ex);
            }
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
