using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A combo box of an enumerated data item, value only.
    /// </summary>
    [Serializable]
    public class SelectDefinition : ControlDefinition
    {
    }
}
