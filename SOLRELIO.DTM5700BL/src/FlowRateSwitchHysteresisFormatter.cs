namespace SOLRELIO.DTM5700BL
{
    using System;
    using SOLRELIO.Data;
    using SOLRELIO.Localization;
    using SOLRELIO.Util;

    /// <summary>
    /// This class is responsible for formatting the flow rate switch hysteresis as a percentage
    /// </summary>
    public class FlowRateSwitchHysteresisFormatter : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlowRateSwitchHysteresisFormatter" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public FlowRateSwitchHysteresisFormatter(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Formats the hysteresis value as a percentage
        /// </summary>
        /// <param name="value">The value to format</param>
        /// <param name="formatString">The format string</param>
        /// <returns>The formatted value</returns>
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    float hysteresis = 0.0f;
                    // A failed parse leaves hysteresis at 0, so text that is not a number displays
                    // as "0.00000" rather than empty. Parsing uses the current culture.
                    float.TryParse(value.ToString(), out hysteresis);

                    float displayVal = 0.0f;
                    // The stored value is a fraction. For example, 0.05 is shown as 5.00000.
                    // formatString is not used.
                    displayVal = hysteresis * 100.0f;

                    return string.Format("{0:0.00000}", displayVal);
                }

                // A null value, or any exception while formatting, gives an empty string.
                return "";
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }
    }
}
