namespace SOLRELIO.Localization
{
    using SOLRELIO.Common;
    using SOLRELIO.Formatters;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Represents a value formatter.
    /// </summary>
    public abstract class FormatterBase : IFormatter, System.IDisposable
    {
        /// <summary>
        /// _IsInitialized - _
        /// </summary>
        protected bool _IsInitialized = false;

        /// <summary>
        /// _Log - _
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// _Device - _
        /// </summary>
        protected IDevice _Device;

        /// <summary>
        /// _Definition - _
        /// </summary>
        protected FormatterDefinition _Definition;

        /// <summary>
        /// _FormatterInitialized - _
        /// </summary>
        private FormatterInitializedDelegate _FormatterInitialized;

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the formatter is initialized.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return _IsInitialized;
            }
            // Public setter lets callers mark a formatter initialized without running
            // InitializeFormatter.
            set
            {
                _IsInitialized = value;
            }
        }

        /// <summary>
        /// Occurs when the formatter is initialized.
        /// </summary>
        public event FormatterInitializedDelegate OnInitialized
        {
            add
            {
                _FormatterInitialized += value;
            }
            remove
            {
                _FormatterInitialized -= value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FormatterBase class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public FormatterBase(IDevice device, FormatterDefinition definition, ILogger logger)
        {
            _Device = device;
            _Definition = definition;
            _Log = logger;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Call when the formatter is initialized.
        /// </summary>
        protected void OnFormatterInitialized()
        {
            // No lock: a handler removed on another thread between the check and the call can
            // still be invoked.
            if (_FormatterInitialized != null)
            {
                _FormatterInitialized();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public abstract void InitializeFormatter();

        /// <summary>
        /// Formats the object value based on the formatString given.
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="formatString">Format to be applied to the value</param>
        /// <returns>Formats the value</returns>
        public abstract string Format(object value, string formatString);

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the definition passed to the constructor, so the same definition must
                // not be shared with another formatter.
                if (_Definition != null)
                {
                    _Definition.Dispose();
                }
            }
        }
        #endregion
    }

}
