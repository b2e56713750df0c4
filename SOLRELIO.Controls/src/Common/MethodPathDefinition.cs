using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A method path: the pages, in order, that a wizard shows when the path is added.
    /// </summary>
    [Serializable]
    public class MethodPathDefinition : ElementDefinition
    {
    }
}
