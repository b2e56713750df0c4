using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "Body" of a tab: the control shown as its content.
    /// </summary>
    [Serializable]
    public class TabBodyDefinition : ElementDefinition
    {
    }
}
