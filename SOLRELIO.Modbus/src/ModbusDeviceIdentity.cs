/*
 * Turns a connection-property dictionary into a device identity whose DeviceID path is built from
 * host name, connection type, an optional IP address, port and address.
 */
using System.Collections.Generic;
using System.Net;
using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    public class ModbusDeviceIdentity : DeviceIdentity
    {
        /// <summary>
        /// Fields missing from the dictionary default to -1 before the device ID is built from
        /// them.
        /// </summary>
        public ModbusDeviceIdentity(IDictionary<string, string> dictionary)
            : base(dictionary)
        {
            Initialize();
            DeviceType = "PhysicalDevice";
        }

        private void Initialize()
        {
            if (!ContainsKey("ADDRESS"))
                Address = -1;
            if (!ContainsKey("DEVICE_TYPE_CODE"))
                DeviceTypeCode = -1;
            if (!ContainsKey("VENDOR"))
                VendorCode = -1;
            if (!ContainsKey("VERSION"))
                SoftwareRevision = -1;

            DeviceID = "device://" + Dns.GetHostName() + "/" + ConnectionType + "/";
            // The IP address segment is added only for this exact connection type string and only
            // when IPADDRESS is present.
            if (ConnectionType == "solrelio.modbus.serial.tcp" && ContainsKey("IPADDRESS"))
                DeviceID = DeviceID + this["IPADDRESS"] + "/";
            // A missing ADDRESS was set to -1 above, so such IDs end in "/-1".
            DeviceID = DeviceID + Port + "/" + Address;
        }
    }
}
