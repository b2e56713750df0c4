using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A row of a table body; its children are TableColumnDefinitions, one per cell.
    /// </summary>
    [Serializable]
    public class TableRowDefinition : ControlDefinition
    {
    }
}
