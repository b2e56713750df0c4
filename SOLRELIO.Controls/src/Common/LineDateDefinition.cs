using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A date picker with the label beside it.
    /// </summary>
    [Serializable]
    public class LineDateDefinition : DateDefinition
    {
    }
}
