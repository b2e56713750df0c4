using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A dock panel; its children are docked as each names (dock attribute).
    /// </summary>
    [Serializable]
    public class DockLayoutDefinition : LayoutDefinition
    {
        [ConfigXMLField("isLastChildFill")]
        public bool IsLastChildFill { get; set; }
    }
}
