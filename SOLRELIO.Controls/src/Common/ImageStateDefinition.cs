using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An image that follows the value of a data item: its children are the ImageDefinitions of the values.
    /// </summary>
    [Serializable]
    public class ImageStateDefinition : ControlDefinition
    {
        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }
    }
}
