namespace SOLRELIO.Localization
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Burst trigger update rate formatter class
    /// </summary>
    public class BurstTriggerUpdateRateFormatter : FormatterBase
    {
        /// <summary>
        /// variable to hold formatted value
        /// </summary>
        private string formatedValue = string.Empty;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BurstTriggerUpdateRateFormatter class.
        /// </summary>
        /// <param name="device">IDevice device reference</param>
        /// <param name="definition">Formatter Definition</param>
        /// <param name="logger">ILogger logger reference</param>
        public BurstTriggerUpdateRateFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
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
            try
            {
                float data;
                // Unparseable or null input leaves the previous formatted value in place, so the
                // last good result is returned again.
                if (value != null && float.TryParse(value.ToString(), out data))
                {
                    // Divides by 32 and then by 1000, e.g. 32000 gives 1.000. The result is
                    // rounded to three decimal places in the current culture.
                    data = data / 32 * 1 / 1000;
                    formatedValue = string.Format("{0:0.000}", data);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("BurstTriggerUpdateRateFormatter : Failed to format the value in SensorFailureTimeoutFormatter", ex);
                // Here value is non-null, since a null value cannot reach this catch.
                formatedValue = value.ToString();
            }

            return formatedValue;
        }

        #endregion
    }
}
