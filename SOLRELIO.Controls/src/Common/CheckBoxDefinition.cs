using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A check box bound to a boolean data item.
    /// </summary>
    [Serializable]
    public class CheckBoxDefinition : ControlDefinition
    {
    }
}
