namespace SOLRELIO.Client
{
    using System;
    using SOLRELIO.Data;
    using SOLRELIO.Common;

    /// <summary>
    /// Holds the configuration change event arguments
    /// </summary>
    public class ConfigurationChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Updated ItemValue results
        /// </summary>
        public ItemValueResultCollection ItemResults
        {
            get;
            set;
        }
        /// <summary>
        /// Read Diag Information Collection.
        /// </summary>
        public DiagnosticInfoCollection DiagInfos
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationChangeEventArgs"/> class.
        /// </summary>
        /// <param name="itemResults">The item results.</param>
        /// <param name="diagInfoCollection">The diag info collection.</param>
        public ConfigurationChangeEventArgs(ItemValueResultCollection itemResults, DiagnosticInfoCollection diagInfoCollection)
        {
            // Both collections are stored by reference, so handlers see the same objects as the
            // read response.
            ItemResults = itemResults;
            DiagInfos = diagInfoCollection;
        }
    }
}
