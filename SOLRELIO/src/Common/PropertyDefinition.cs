using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A named property of a definition, such as &lt;Unit value="..."/&gt; on a variable; the Value
    /// names the item it refers to.
    /// </summary>
    [Serializable]
    public class PropertyDefinition : ElementDefinition
    {
        #region Constructor

        public PropertyDefinition()
        {
        }
        #endregion
    }
}
