using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A group box or expander around its first child.
    /// </summary>
    [Serializable]
    public class GroupLayoutDefinition : LayoutDefinition
    {
    }
}
