using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A tab control; its children are TabItemDefinitions.
    /// </summary>
    [Serializable]
    public class TabControlDefinition : LayoutDefinition
    {
    }
}
