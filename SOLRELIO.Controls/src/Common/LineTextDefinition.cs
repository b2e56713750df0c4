using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A text box of a data item with label, value and unit in one line.
    /// </summary>
    [Serializable]
    public class LineTextDefinition : TextDefinition
    {
    }
}
