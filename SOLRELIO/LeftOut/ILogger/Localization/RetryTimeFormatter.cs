namespace SOLRELIO.Localization
{
    using System;

    using SOLRELIO.Common;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// SOLRELIO Retry Time Formatter
    /// </summary>
    public class RetryTimeFormatter : FormatterBase
    {
        /// <summary>
        /// Formatted value from formatter
        /// </summary>
        private string formatedValue = string.Empty;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RetryTimeFormatter class. 
        /// </summary>
        /// <param name="device">IDevice device reference</param>
        /// <param name="definition">Formatter Definition</param>
        /// <param name="logger">ILogger logger reference</param>
        public RetryTimeFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Formats the object value based on the formatString given
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="formatString">Format to be applied to the value</param>
        /// <returns>Formats the value</returns>
        public override string Format(object value, string formatString)
        {
            // A failed conversion is logged and the previous result is returned, so a bad value
            // repeats the last good output.
            try
            {
                var val = Convert.ToUInt32(value);
                const double retryTimeFactor = 1.0 / 32000.0;
                // Scales by 1/32000, e.g. 64000 becomes 2. Negative values throw on conversion to
                // UInt32 and fall into the catch.
                double retryTimeInSeconds = val * retryTimeFactor;
                // Uses the current culture's decimal separator.
                formatedValue = retryTimeInSeconds.ToString();
            }
            catch (Exception ex)
            {
                _Log.Exception("PrecisionFormatter :: Initialize: Exception Captured", ex);
            }

            return formatedValue;
        }
        #endregion
    }
}
