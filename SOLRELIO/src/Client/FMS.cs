/*
 * Small client data types: event arguments carrying item results and diagnostic information for a
 * configuration change, an empty internal class, and a plain name/value pair for a feature item.
 */
using System;

using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.Client
{
    public class ConfigurationChangeEventArgs : EventArgs
    {
        public SOLRELIO.Data.ItemValueResultCollection ItemResults { get; set; }
        public SOLRELIO.Common.DiagnosticInfoCollection DiagInfos { get; set; }
        /// <summary>
        /// Stores both collections as given, with no null checks.
        /// </summary>
        public ConfigurationChangeEventArgs(SOLRELIO.Data.ItemValueResultCollection itemResults, SOLRELIO.Common.DiagnosticInfoCollection diagInfoCollection)
        {
            this.ItemResults = itemResults;
            this.DiagInfos = diagInfoCollection;
        }
    }
   
    internal class IDTMUIApplication
    {
    }
    /// <summary>
    /// The Item Value Object
    /// </summary>
    public class FeatureItem
    {
        /// <summary>
        /// Item Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Item Value
        /// </summary>
        public object Value { get; set; }
    }
}
