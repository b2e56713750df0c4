using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A group of items, such as the RelatedItems of a variable.
    /// </summary>
    [Serializable]
    public class GroupDefinition : ElementDefinition
    {
        #region Constructor

        public GroupDefinition()
        {
        }
        #endregion
    }
}
