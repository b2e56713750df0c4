using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A group of alerts (alertSection); its children are the alert definitions.
    /// </summary>
    [Serializable]
    public class AlertGroupDefinition : ElementDefinition
    {
        #region Constructor

        public AlertGroupDefinition()
        {
        }
        #endregion
    }
}
