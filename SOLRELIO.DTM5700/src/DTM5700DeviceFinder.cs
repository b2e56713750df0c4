/*
 * Reads three identity items from a device in one read and copies them into a DeviceIdentity for
 * device validation. Find returns null when no device was given or the read status is not good.
 * Otherwise it returns an identity in which any item that is missing, null or not an integer keeps
 * its default, and each such case is logged. The class keeps only the device and logger passed to
 * the constructor.
 */
namespace SOLRELIO.DTM5700
{
    using System.Linq;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Represents the 5700 HART Device Finder.
    /// </summary>
    public class DTM5700DeviceFinder
    {
        /// <summary>
        /// Instance of ILogger.
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// Instance of IDevice.
        /// </summary>
        private IDevice _Device;


        /// <summary>
        /// Initializes a new instance of the <see cref="DTM5700DeviceFinder"/> class.
        /// </summary>
        /// <param name="device">IDevice instance.</param>
        /// <param name="logger">ILogger instance.</param>
        public DTM5700DeviceFinder(IDevice device, ILogger logger)
        {
            _Log = logger;
            _Device = device;
        }

        /// <summary>
        /// Finds the specified IDevice.
        /// </summary>
        /// <returns>DeviceIdentity instance.</returns>
        public DeviceIdentity Find()
        {
            DeviceIdentity device = null;

            // With no device nothing is read or logged, and the caller gets null.
            if (_Device == null)
            {
                return device;
            }

            // Both are out values filled by the single Read call below.
            ItemValueResultCollection result = null;
            DiagnosticInfoCollection itemDiagnosticInfo = null;

            // Item names which need to be read from the device
            ItemCollection itemsToRead = new ItemCollection();
            // These names must match the names looked up in the result below; the lookup is by
            // name, so their order here does not matter.
            itemsToRead.Add(new Item("ManufacturerIDCode"));
            itemsToRead.Add(new Item("Model700SoftwareRevision"));
            itemsToRead.Add(new Item("DeviceTypeCode"));

            if (StatusCode.IsGood(_Device.Read(new DTMOperationContext(), itemsToRead, out result, out itemDiagnosticInfo)))
            {
                // The defaults remain whenever an item cannot be used. -1 stands for an unknown
                // vendor, device type and board type, and the revision falls back to 1. BoardType
                // is never read here, so it always stays -1.
                device = new DeviceIdentity();
                device.VendorCode = -1;
                device.DeviceTypeCode = -1;
                device.SoftwareRevision = 1;
                device.BoardType = -1;

                // A good status with no result still returns the identity with all its defaults.
                if (result == null)
                {
                    return device;
                }

                // Read ManufactureIDCode
                ItemValueResult value = result.Where(I => I.Name == "ManufacturerIDCode").FirstOrDefault();

                // The value is parsed from its string form, so "38" gives 38, while a non-integer
                // text such as "0x26" fails and leaves the -1 default.
                if (value != null && value.Value != null)
                {
                    int manufacturerIDCode = -1;
                    // If parsing fails, TryParse sets the local to 0, but the identity field is
                    // left unchanged.
                    if (int.TryParse(value.Value.ToString(), out manufacturerIDCode))
                    {
                        device.VendorCode = manufacturerIDCode;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM5700DeviceFinder :: Find : Failed to convert Vendor Code value {0} ", value.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM5700DeviceFinder :: Find : Failed to read Vendor Code");
                }

                // Read Device Type Code
                value = result.Where(I => I.Name == "DeviceTypeCode").FirstOrDefault();

                if (value != null && value.Value != null)
                {
                    int deviceTypeCode = -1;
                    if (int.TryParse(value.Value.ToString(), out deviceTypeCode))
                    {
                        device.DeviceTypeCode = deviceTypeCode;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM5700DeviceFinder :: Find : Failed to convert Device Type Code value {0} ", value.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM5700DeviceFinder :: Find : Failed to read Device Type Code");
                }

                // Read Software Revision from Device
                value = result.Where(I => I.Name == "Model700SoftwareRevision").FirstOrDefault();

                if (value != null && value.Value != null)
                {
                    int transmitterRevision = -1;
                    // If parsing fails here, the revision stays 1 rather than -1.
                    if (int.TryParse(value.Value.ToString(), out transmitterRevision))
                    {
                        device.SoftwareRevision = transmitterRevision;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM5700DeviceFinder :: Find : Failed to convert Software Revision value {0} ", value.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM5700DeviceFinder :: Find : Failed to read Software Revision");
                }
            }
            else
            {
                // When the status is bad, device is still null at this point, so the method
                // returns null.
                _Log.Error("DTM5700DeviceFinder :: Find : Status Code is Bad, Device Validation failed.");
            }

            return device;
        }
    }
}
