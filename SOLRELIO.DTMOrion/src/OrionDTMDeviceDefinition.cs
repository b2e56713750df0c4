/*
 * Extends the DTM device definition with a board type string mapped to the boardType configuration
 * XML field.
 */
using SOLRELIO.Configuration;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    public class OrionDTMDeviceDefinition : DTMDeviceDefinition
    {

        /// <summary>
        /// BoardType
        /// </summary>
        [ConfigXMLFieldAttribute("boardType")]
        public string BoardType { get; set; }
    }
}
