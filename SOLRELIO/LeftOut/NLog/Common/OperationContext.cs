namespace SOLRELIO.Common
{
    using System;

    /// <summary>
    /// This represents the context of an operation.
    /// Similar to one present in WCF but disecting the functionality in custom fashion.
    /// </summary>
    public class OperationContext
    {
        #region --- Fields ---

        /// <summary>
        /// Represents the Device To Host communication retry attempted.
        /// </summary>
        private int _RetryAttempted = 0;
        /// <summary>
        /// Represents the number of retry to be made for an failed communication.
        /// </summary>
        private int _NumberOfRetry = 3;

        /// <summary>
        /// Defaults to 2; ConfigChangeManager lowers it to 1 for its refresh read.
        /// </summary>
        private int _priority = 2;

        /// <summary>
        /// Each context gets its own ID at construction, and the ID cannot be changed afterwards.
        /// </summary>
        private string _ID = System.Guid.NewGuid().ToString();

        #endregion

        #region --- Properties ---

        /// <summary>
        /// Gets or sets the number of retry.
        /// </summary>
        /// <value>The number of retry.</value>
        public int NumberOfRetry
        {
            get { return _NumberOfRetry; }
            set { _NumberOfRetry = value; }
        }

        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public string SessionID
        {
            get;
            set;
        }

        public string ID
        {
            get { return _ID; }
        }

        /// <summary>
        /// Gets or sets the retry attempted.
        /// </summary>
        /// <value>The retry attempted.</value>
        public int RetryAttempted
        {
            // Callers must compare this against NumberOfRetry themselves; nothing here stops the
            // count from going past it.
            get { return _RetryAttempted; }
            set { _RetryAttempted = value; }
        }

        #endregion
    }
}
