using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "Header" of a tab: the control shown as its header.
    /// </summary>
    [Serializable]
    public class TabHeaderDefinition : ElementDefinition
    {
    }
}
