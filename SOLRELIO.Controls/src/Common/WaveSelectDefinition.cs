using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A combo box of an enumerated data item with the label above it.
    /// </summary>
    [Serializable]
    public class WaveSelectDefinition : SelectDefinition
    {
    }
}
