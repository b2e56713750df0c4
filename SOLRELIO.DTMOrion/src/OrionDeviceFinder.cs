/*
 * Identifies the connected device with two blocking reads and returns a DeviceIdentity. It returns
 * null when there is no device or when the first read's status is null or not good. The first read
 * supplies the vendor code, device type code and software revision. The second read supplies the
 * option board code, and for board code 21 or 22 a device type string taken from
 * GasMeasurementType or ForkType. A value that fails integer parsing is logged and keeps its
 * default, so a partly filled identity is still returned.
 */
namespace SOLRELIO.DTMOrion
{
    using System.Linq;

    using SOLRELIO.DTM;
    using SOLRELIO.Data;
    using SOLRELIO.Client;

    using SOLRELIO.Util;
    using SOLRELIO.Common;

    using SOLRELIO.Network;

    /// <summary>
    /// Class used to find a D700 device on the bus
    /// </summary>
    public class OrionDeviceFinder
    {
        /// <summary>
        /// The logger
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// The target device
        /// </summary>
        private IDevice _Device;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrionDeviceFinder"/> class
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="logger">The logger.</param>
        public OrionDeviceFinder(IDevice device, ILogger logger)
        {
            this._Log = logger;
            this._Device = device;
        }

        /// <summary>
        /// Tries to find the Orion device.
        /// </summary>
        /// <returns>DeviceIdentity object</returns>
        public DeviceIdentity Find()
        {
            // Stays null when the device is missing or the first read is bad, so callers must
            // handle null.
            DeviceIdentity devId = null;
            if (this._Device == null)
            {
                return devId;
            }

            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticsInfoCollection = null;

            // Items for the first read. The same collection is cleared and reused for the second
            // read.
            ItemCollection icol = new ItemCollection();
            icol.Add(new Item("ManufacturerIDCode"));
            icol.Add(new Item("Model700SoftwareRevision"));
            icol.Add(new Item("DeviceTypeCode"));

            DTMOperationContext context = new DTM.DTMOperationContext();
            // A blocking read: results and diagnostics come back through the out parameters. A
            // null status is handled the same way as a bad one.
            StatusCode scode = this._Device.Read(context, icol, out resultCollection, out diagnosticsInfoCollection);
            if (scode != null && StatusCode.IsGood(scode))
            {
                // Defaults mark values that were not read. Vendor, type and board start at -1, but
                // SoftwareRevision starts at 1, so an unread revision reports 1.
                devId = new DeviceIdentity()
                {
                    VendorCode = -1,
                    DeviceTypeCode = -1,
                    SoftwareRevision = 1,
                    BoardType = -1

                };

                if (resultCollection != null)
                {
                    // Items are looked up by name, so their order in the reply does not matter. If
                    // a name appears twice, the first match is used.
                    ItemValueResult item = resultCollection.Where(I => I.Name == "ManufacturerIDCode").FirstOrDefault();
                    if (item != null)
                    {
                        int vCode = -1;
                        // item.Value is dereferenced without a null check, so a missing
                        // value throws instead of being logged.
                        if (int.TryParse(item.Value.ToString(), out vCode))
                        {
                            // For example, a value of "42" parses to 42. A value such as "4.2"
                            // fails TryParse, which leaves the default of -1.
                            devId.VendorCode = vCode;
                        }
                        else
                        {
                            this._Log.Error(string.Format("OrionDeviceFinder :: Find : Failed to convert Vendor Code value {0} ", item.Value.ToString()));
                        }
                    }
                    else
                    {
                        this._Log.Error("OrionDeviceFinder :: Find : Failed to read Vendor Code");
                    }

                    item = resultCollection.Where(I => I.Name == "DeviceTypeCode").FirstOrDefault();
                    if (item != null)
                    {
                        int dType = -1;
                        if (int.TryParse(item.Value.ToString(), out dType))
                        {
                            devId.DeviceTypeCode = dType;
                        }
                        else
                        {
                            this._Log.Error(string.Format("OrionDeviceFinder :: Find : Failed to convert Device Type Code value {0} ", item.Value.ToString()));
                        }
                    }
                    else
                    {
                        this._Log.Error("OrionDeviceFinder :: Find : Failed to read Device Type Code");
                    }

                    // Unlike the two items above, a missing revision item is not logged. It keeps
                    // the default of 1.
                    item = resultCollection.Where(I => I.Name == "Model700SoftwareRevision").FirstOrDefault();
                    if (item != null)
                    {
                        int tempSRVal = -1;
                        if (int.TryParse(item.Value.ToString(), out tempSRVal))
                        {
                            devId.SoftwareRevision = tempSRVal;
                        }
                        else
                        {
                            this._Log.Error(string.Format("OrionDeviceFinder :: Find : Failed to convert Software Revision value {0} ", item.Value.ToString()));
                        }
                    }

                    // Cleared so the second read requests only the board-related items.
                    icol.Clear();

                    icol.Add(new Item("OptionBoardCode"));
                    icol.Add(new Item("GasMeasurementType"));
                    icol.Add(new Item("ForkType"));

                    // The second read's results replace resultCollection. If its status is bad,
                    // the first read's values are kept, BoardType stays -1 and DeviceType is not
                    // assigned.
                    scode = this._Device.Read(new DTM.DTMOperationContext(), icol, out resultCollection, out diagnosticsInfoCollection);

                    if (scode != null && StatusCode.IsGood(scode))
                    {

                        item = resultCollection.Where(I => I.Name == "OptionBoardCode").FirstOrDefault();
                        if (item != null)
                        {
                            int tempBoardType = -1;
                            if (int.TryParse(item.Value.ToString(), out tempBoardType))
                            {
                                devId.BoardType = tempBoardType;
                            }
                            else
                            {
                                this._Log.Error(string.Format("OrionDeviceFinder :: Find : Failed to convert Option BoardCode value {0} ", item.Value.ToString()));
                            }
                        }

                        // BoardType is still -1 when OptionBoardCode is missing or cannot be
                        // parsed. In that case neither device type item is consulted.
                        if (devId.BoardType != -1)
                        {
                            // For board code 21, DeviceType comes from GasMeasurementType; for
                            // example, a parsed 3 is stored as the string "3".
                            if (devId.BoardType == 21)
                            {
                                item = resultCollection.Where(I => I.Name == "GasMeasurementType").FirstOrDefault();
                                if (item != null)
                                {
                                    int tempDeviceType = -1;
                                    if (int.TryParse(item.Value.ToString(), out tempDeviceType))
                                    {
                                        devId.DeviceType = tempDeviceType.ToString();
                                    }
                                    else
                                    {
                                        this._Log.Error(string.Format("OrionDeviceFinder :: Find : Failed to convert Gas Measurement value {0} ", item.Value.ToString()));
                                    }
                                }
                            }
                            // For board code 22, DeviceType comes from ForkType. For any board
                            // code other than 21 or 22, DeviceType is not assigned.
                            if (devId.BoardType == 22)
                            {
                                item = resultCollection.Where(I => I.Name == "ForkType").FirstOrDefault();
                                if (item != null)
                                {
                                    int tempDeviceType = -1;
                                    if (int.TryParse(item.Value.ToString(), out tempDeviceType))
                                    {
                                        devId.DeviceType = tempDeviceType.ToString();
                                    }
                                    else
                                    {
                                        this._Log.Error(string.Format("OrionDeviceFinder :: Find : Failed to convert Fork Type value {0} ", item.Value.ToString()));
                                    }
                                }

                            }
                        }
                        else
                        {
                            this._Log.Error("OrionDeviceFinder :: Find : Failed to read Software Revision");
                        }
                    }
                }
            }
            else
            {
                this._Log.Error("OrionDeviceFinder :: Find : Status Code is Bad, Device Validation failed.");
            }
            // The identity is returned even when only some of its fields were filled.
            return devId;
        }
    }
}
