using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "methodPaths" element of a method widget: its MethodPathDefinitions by name.
    /// </summary>
    [Serializable]
    public class MethodPathCollectionDefinition : ElementDefinition
    {
    }
}
