using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// One item, by Name, of a group.
    /// </summary>
    [Serializable]
    public class GroupItemDefinition : ElementDefinition
    {
        #region Constructor

        public GroupItemDefinition()
        {
        }
        #endregion
    }
}
