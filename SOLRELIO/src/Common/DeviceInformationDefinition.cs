using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Information about a device type: its Name (the device model). In the device registry it is found
    /// by DeviceTypeCode.
    /// </summary>
    [Serializable]
    public class DeviceInformationDefinition : ElementDefinition
    {
        #region Constructor

        public DeviceInformationDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("deviceTypeCode")]
        public string DeviceTypeCode { get; set; }

        #endregion
    }
}
