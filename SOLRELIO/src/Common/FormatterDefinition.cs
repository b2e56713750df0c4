using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A formatter (formatterSection): its Name and the Type of the formatter class.
    /// </summary>
    [Serializable]
    public class FormatterDefinition : ElementDefinition
    {
        #region Constructor

        public FormatterDefinition()
        {
        }
        #endregion
    }
}
