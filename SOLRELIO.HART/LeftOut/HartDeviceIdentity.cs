/*
 * Wraps a string-keyed dictionary of HART device attributes; the constructor fills missing
 * address, type-code and version entries with -1 and builds a device URI from host name,
 * connection type, port and address.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Common;
using System.Net;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Contains identity information for a HART device
    /// </summary>
    public class HartDeviceIdentity : DeviceIdentity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HartDeviceIdentity(IDictionary<string, string> dictionary) : base(dictionary)
        {
            // Runs before DeviceType is assigned, so DeviceID is composed from dictionary values
            // and defaults only.
            Initialize();
            DeviceType = "PhysicalDevice";
        }

        /// <summary>
        /// Gets or sets the HART identifier
        /// </summary>
        public int HartDeviceID
        {
            get
            {
                return Convert.ToInt32(this["HartDeviceID"]);
            }

            set
            {
                this["HartDeviceID"] = value.ToString();
            }
        }

        private void Initialize()
        {
            // Defaulting Address first makes a dictionary without ADDRESS yield an ID ending in
            // "/-1".
            if (!ContainsKey("ADDRESS")) Address = -1;

            try
            {
                DeviceID = "device://" + Dns.GetHostName() + "/" + ConnectionType + "/" + Port + "/" + Address;
            }
            catch (Exception ex) {
                 Console.WriteLine("Cathch exception", ex);
            }

            if (!ContainsKey("DEVICE_TYPE_CODE")) DeviceTypeCode = -1;
            if (!ContainsKey("VERSION")) SoftwareRevision = -1;
        }

    }
}
