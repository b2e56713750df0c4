using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A unit variable that never changes: its Value is the resource key of the unit text.
    /// </summary>
    [Serializable]
    public class FixedUnitVariableDefinition : FDAVariableDefinition
    {
        #region Constructor

        public FixedUnitVariableDefinition()
        {
        }
        #endregion
    }
}
