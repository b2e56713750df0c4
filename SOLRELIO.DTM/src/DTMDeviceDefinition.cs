using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A device of a DTM's device registry (deviceSection): besides the client, user interface and
    /// data source definitions of every device, the identity a connected device must have (vendor
    /// code, device type code, device type), the range of software revisions the DTM supports, and
    /// the version information the DTM reports to the frame (IDtmInformation.GetInformation).
    /// </summary>
    [Serializable]
    public class DTMDeviceDefinition : DeviceDefinition
    {
        [ConfigXMLField("vendor")]
        public string Vendor { get; set; }

        [ConfigXMLField("version")]
        public string Version { get; set; }

        [ConfigXMLField("descriptor")]
        public string Descriptor { get; set; }

        [ConfigXMLField("date")]
        public string Date { get; set; }

        [ConfigXMLField("classificationId")]
        public string ClassificationId { get; set; }

        [ConfigXMLField("vendorCode")]
        public string VendorCode { get; set; }

        [ConfigXMLField("deviceTypeCode")]
        public string DeviceTypeCode { get; set; }

        [ConfigXMLField("deviceType")]
        public string DeviceType { get; set; }

        [ConfigXMLField("minVersion")]
        public int MinVersion { get; set; }

        [ConfigXMLField("maxVersion")]
        public int MaxVersion { get; set; }
    }
}
