using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A layout control (dock, grid, group, tab or table layout) that holds child controls.
    /// </summary>
    [Serializable]
    public class LayoutDefinition : ControlDefinition
    {
    }
}
