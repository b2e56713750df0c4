using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "Header" of a table: its TableColumnDefinitions.
    /// </summary>
    [Serializable]
    public class TableHeaderDefinition : ElementDefinition
    {
    }
}
