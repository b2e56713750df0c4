using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An image from a file; as a child of an ImageStateDefinition it is the image shown while the data
    /// item's value equals Value.
    /// </summary>
    [Serializable]
    public class ImageDefinition : ControlDefinition
    {
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }

        [ConfigXMLField("navigationEvent")]
        public string NavigationEvent { get; set; }
    }
}
