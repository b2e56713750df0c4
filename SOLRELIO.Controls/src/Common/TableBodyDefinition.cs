using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "Body" of a table: its TableRowDefinitions.
    /// </summary>
    [Serializable]
    public class TableBodyDefinition : ElementDefinition
    {
    }
}
