using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A variable whose value is one of an enumeration's items; its children can list the items (Name,
    /// Value, Label).
    /// </summary>
    [Serializable]
    public class EnumVariableDefinition : FDAVariableDefinition
    {
        #region Constructor

        public EnumVariableDefinition()
        {
        }
        #endregion
    }
}
