namespace SOLRELIO.Localization
{
    using System;

    using SOLRELIO.Common;
    using SOLRELIO.Network;
    using SOLRELIO.Formatters;
    using SOLRELIO.Util;

    /// <summary>
    /// Orion Product code Formatter class
    /// </summary>
    public class OrionProductCodeFormatter : FormatterBase
    {
        /// <summary>
        /// Variable for returning formatted value
        /// </summary>
        private string formatedValue = string.Empty;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OrionProductCodeFormatter class.
        /// </summary>
        /// <param name="device">IDevice device reference</param>
        /// <param name="definition">Formatter Definition</param>
        /// <param name="logger">ILogger logger reference</param>
        public OrionProductCodeFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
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
                // Only a non-null value whose text is empty is replaced by the localized EmptyID
                // string; null gives an empty string below.
                if (value != null && string.IsNullOrEmpty(value.ToString()))
                {
                    formatedValue = _Device.ResourceProvider.GetString("EmptyID");
                    return formatedValue; 
                    
                }
            }
            catch (Exception ex)
            {
                // If the resource lookup fails, the code falls through and returns the raw, empty
                // text.
                _Log.Exception("OrionProductCodeFormatter Exception captured", ex);
            }

            if (value != null)
            {
                return value.ToString();
            }

            return string.Empty;
        }

        #endregion
    }
}
