/*
 * Reads six identity variables from a device in one Read call and turns them into a
 * DeviceIdentity. Each response item is found by name and parsed as an integer. A missing or
 * unparsable item is logged and leaves its field at the default set before parsing, so one bad
 * value does not discard the others. Find returns null only when there is no device or the read
 * status is not good; otherwise it returns an identity, possibly holding only defaults. Each call
 * reads the device afresh, so Find can be called more than once.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using NLog;
using System;
using System.Linq;

namespace SOLRELIO.DTM1600E
{
    /// <summary>
    /// DeviceFinder class. Reads device loaded with 1600E firmware version and update idenitfy's device informationt. 
    /// </summary>
    public class DTM1600EDeviceFinder
    {
        /// <summary>
        /// Replaced by the logger passed to the constructor.
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// May be null; Find then returns null without reading.
        /// </summary>
        private IDevice _Device;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public DTM1600EDeviceFinder(IDevice device, Logger logger)
        {
            _Log = logger;
            _Device = device;
        }

        /// <summary>
        /// Find or Identifies the device with given device identity information. 
        /// </summary>
        /// <returns>DeviceIdentity of Device </returns>
        public SOLRELIO.Common.DeviceIdentity Find()
        {
            DeviceIdentity identity = null;
            if (null == _Device)
            {
                return identity;
            }

            SOLRELIO.Data.ItemValueResultCollection response = null;
            SOLRELIO.Common.DiagnosticInfoCollection diagInfo = null;
            SOLRELIO.Data.ItemCollection request = new ItemCollection();

            // The same names are used below to pick the values out of the response, so a rename
            // must change both places.
            request.Add(new SOLRELIO.Data.Item("VendorID"));
            request.Add(new SOLRELIO.Data.Item("DeviceType"));
            request.Add(new SOLRELIO.Data.Item("ProductCode"));
            request.Add(new SOLRELIO.Data.Item("MajorSoftwareRevision"));
            request.Add(new SOLRELIO.Data.Item("MinorSoftwareRevision"));
            request.Add(new SOLRELIO.Data.Item("Model700SoftwareRevision"));
            // All six items go in one request with a default context; the diagnostic info is not
            // examined.
            if (SOLRELIO.Common.StatusCode.IsGood(_Device.Read(new SOLRELIO.DTM.DTMOperationContext(), request, out response, out diagInfo)))
            {
                identity = new DeviceIdentity();

                // Defaults are -1 for the codes, 0 for the versions and 1 for the software
                // revision, so callers can tell which fields the device did not report.
                identity.VendorCode = -1;
                identity.DeviceTypeCode = -1;                
                identity.MajorVersion = 0;
                identity.MinorVersion = 0;
                identity.SoftwareRevision = 1;
                identity.BoardType = -1;

                // A good status with no response still returns the default identity, not null.
                if (null == response)
                {
                    return identity;
                }


                //***************** Updte Device Identity information **************
                //VendorCode
                SOLRELIO.Data.ItemValueResult itemResult = (from I in response where I.Name == "VendorID" select I).FirstOrDefault();

                if (null != itemResult)
                {
                    int parsedValue = -1;

                    // The value is parsed from its text, so any value that prints as an integer,
                    // such as 26 or "26", is accepted, while one that prints as 1.5 is logged and
                    // skipped.
                    if (int.TryParse(itemResult.Value.ToString(), out parsedValue))
                    {
                        identity.VendorCode = parsedValue;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM1600EDeviceFinder :: Find : Failed to convert Vendor Code value {0} ", itemResult.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM1600EDeviceFinder :: Find : Failed to read Vendor Code");
                }

                //DeviceTypeCode
                itemResult = (from I in response where I.Name == "ProductCode" select I).FirstOrDefault();

                if (null != itemResult)
                {
                    int parsedValue = -1;

                    if (int.TryParse(itemResult.Value.ToString(), out parsedValue))
                    {
                        identity.DeviceTypeCode = parsedValue;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM1600EDeviceFinder :: Find : Failed to convert Device Type Code value {0} ", itemResult.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM1600EDeviceFinder :: Find : Failed to read Device Type Code");
                }

                //DeviceType
                itemResult = (from I in response where I.Name == "DeviceType" select I).FirstOrDefault();

                if (null != itemResult)
                {
                    int parsedValue = -1;

                    if (int.TryParse(itemResult.Value.ToString(), out parsedValue))
                    {
                        // DeviceType is stored as a string, but only after it parses as an int, so
                        // for example "7" is stored while "A7" is rejected.
                        identity.DeviceType = parsedValue.ToString();
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM1600EDeviceFinder :: Find : Failed to convert Device Type value {0} ", itemResult.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM1600EDeviceFinder :: Find : Failed to read Device Type");
                }

                //Major Software Revision
                itemResult = (from I in response where I.Name == "MajorSoftwareRevision" select I).FirstOrDefault();

                if (null != itemResult)
                {
                    int parsedValue = -1;

                    if (int.TryParse(itemResult.Value.ToString(), out parsedValue))
                    {
                        identity.MajorVersion = parsedValue;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM1600EDeviceFinder :: Find : Failed to convert Major Software Revision value {0} ", itemResult.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM1600EDeviceFinder :: Find : Failed to read  Major Software Revision");
                }

                //Minor Software Revision
                itemResult = (from I in response where I.Name == "MinorSoftwareRevision" select I).FirstOrDefault();

                if (null != itemResult)
                {
                    int parsedValue = -1;

                    if (int.TryParse(itemResult.Value.ToString(), out parsedValue))
                    {
                        identity.MinorVersion = parsedValue;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM1600EDeviceFinder :: Find : Failed to convert Minor Software Revision value {0} ", itemResult.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM1600EDeviceFinder :: Find : Failed to read  Minor Software Revision");
                }

                //Software Revision

                itemResult = (from I in response where I.Name == "Model700SoftwareRevision" select I).FirstOrDefault();

                if (null != itemResult)
                {
                    int parsedValue = -1;

                    if (int.TryParse(itemResult.Value.ToString(), out parsedValue))
                    {
                        identity.SoftwareRevision = parsedValue;
                    }
                    else
                    {
                        _Log.Error(string.Format("DTM1600EDeviceFinder :: Find : Failed to convert Software Revision value {0} ", itemResult.Value.ToString()));
                    }
                }
                else
                {
                    _Log.Error("DTM1600EDeviceFinder :: Find : Failed to read Software Revision");
                }

            }
            else
            {
                // A read that is not good returns null rather than a default identity, so callers
                // can tell a failed read from a partial answer.
                _Log.Error("DTM1600EDeviceFinder :: Find : Status Code is Bad, Device Validation failed.");
            }

            return identity;
        }
    }
}
