using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A text box of a data item with the label above the value.
    /// </summary>
    [Serializable]
    public class WaveTextDefinition : TextDefinition
    {
    }
}
