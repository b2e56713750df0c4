using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A combo box of an enumerated data item with the label beside it.
    /// </summary>
    [Serializable]
    public class LineSelectDefinition : SelectDefinition
    {
    }
}
