using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An item, by Name, listed in another definition.
    /// </summary>
    [Serializable]
    public class ItemDefinition : ElementDefinition
    {
        #region Constructor

        public ItemDefinition()
        {
        }
        #endregion
    }
}
