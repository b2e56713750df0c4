using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A menu item that launches a use case.
    /// </summary>
    [Serializable]
    public class MenuItemDefinition : ElementDefinition
    {
        #region Constructor

        public MenuItemDefinition()
        {
        }
        #endregion
    }
}
