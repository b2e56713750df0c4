using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A variable of the client (FDA) device configuration. IncludeIf names the feature set the
    /// variable belongs to.
    /// </summary>
    [Serializable]
    public class FDAVariableDefinition : VariableDefinition
    {
        #region Constructor

        public FDAVariableDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        #endregion
    }
}
