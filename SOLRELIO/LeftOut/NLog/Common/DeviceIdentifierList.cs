namespace SOLRELIO.Common
{
    using SOLRELIO.Network;
    using System.Collections.Generic;

    /// <summary>
    /// Represents List of DeviceIdentifier information
    /// </summary>
    public class DeviceIdentifierList : List<DeviceIdentity>
    {
        /// <summary>
        /// Represents List of DeviceIdentifier information
        /// </summary>
        public DeviceIdentifierList() : base()
        {
        }
    }
}
