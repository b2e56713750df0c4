using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A table: a "Header" element of columns and a "Body" element of rows.
    /// </summary>
    [Serializable]
    public class TableLayoutDefinition : LayoutDefinition
    {
        [ConfigXMLField("canUserReorderColumns")]
        public bool CanUserReorderColumns { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }
    }
}
