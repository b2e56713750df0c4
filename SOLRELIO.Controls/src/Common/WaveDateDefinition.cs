using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A date picker with the label above it.
    /// </summary>
    [Serializable]
    public class WaveDateDefinition : DateDefinition
    {
    }
}
