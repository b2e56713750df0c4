using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A grid of ColumnCount columns; children fill it row by row.
    /// </summary>
    [Serializable]
    public class GridDefinition : LayoutDefinition
    {
        [ConfigXMLField("columnCount")]
        public int ColumnCount { get; set; }
    }
}
