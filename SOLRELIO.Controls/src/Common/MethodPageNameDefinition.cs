using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A page of a method path, by the name of its MethodPageDefinition.
    /// </summary>
    [Serializable]
    public class MethodPageNameDefinition : ElementDefinition
    {
    }
}
