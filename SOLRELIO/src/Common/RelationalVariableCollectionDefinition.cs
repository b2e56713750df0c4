using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Child of a variable listing, by Name, the variables refreshed together with it.
    /// </summary>
    [Serializable]
    public class RelationalVariableCollectionDefinition : ElementDefinition
    {
        #region Constructor

        public RelationalVariableCollectionDefinition()
        {
        }
        #endregion
    }
}
