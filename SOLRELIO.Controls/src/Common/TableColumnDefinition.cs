using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A column of a table header (its children are the header controls), or a cell of a row (its children
    /// are the cell controls).
    /// </summary>
    [Serializable]
    public class TableColumnDefinition : ControlDefinition
    {
        [ConfigXMLField("noTitle")]
        public bool NoTitle { get; set; }

        [ConfigXMLField("widthType")]
        public string WidthType { get; set; }

        [ConfigXMLField("style")]
        public string Style { get; set; }
    }
}
