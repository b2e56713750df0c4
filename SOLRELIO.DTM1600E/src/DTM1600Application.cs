/*
 * Validates a connected device for this DTM as a CIPDTMApplication. ValidateDevice identifies the
 * device with DTM1600EDeviceFinder and checks its vendor, its type code and its major version
 * against _DeviceDefinition. When the software revision is above 130, it first stores the revision
 * and calls LoadConfigurations. LoadConfigurations chooses configuration paths with "V0" swapped
 * for "V1". It loads the device configuration, then points the Ethernet data source at its
 * configuration and initializes it on the channel.
 */
using SOLRELIO.CIPDTM;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using NLog;
using SOLRELIO.Network;

namespace SOLRELIO.DTM1600E
{
  
    public class DTM1600Application : CIPDTMApplication
    {
        /// <summary>
        /// Passes the logger and package information unchanged to CIPDTMApplication.
        /// </summary>
        public DTM1600Application(Logger logger,
                                  AssemblyPackageInformation packageInfo)
            : base(logger,
                   packageInfo)
        { 
        }

        #region "Override Methods" 
        #region DeviceValidation
        /// <summary>
        /// Validate the device
        /// </summary>
        /// <returns>DeviceValidationCallBackResult</returns>
        public override DeviceValidationCallBackResult ValidateDevice()
        {
            // Stays null when the device definition or the found identity is missing, so callers
            // get null rather than a result object.
            DeviceValidationCallBackResult retVal = null;

            DTM1600EDeviceFinder deviceFinder = new DTM1600EDeviceFinder(_Device, _Log);
            DeviceIdentity deviceIdentity = deviceFinder.Find();
            
            DeviceValidationResult validationResult = DeviceValidationResult.InvalidOther;
            int deviceMinVersion = -1;


            if (_DeviceDefinition == null ||
                deviceIdentity == null)
            {
                return retVal;
            }

            // This revision check runs before the vendor and type checks, so the revision is
            // stored and configurations are reloaded even for a device that is later rejected.
            if (deviceIdentity.SoftwareRevision > 130)
            {
                _DeviceDTMBase.SOLRELIOApp.Device.SoftwareVersion = deviceIdentity.SoftwareRevision;
                _DeviceDTMBase.SoftwarRevision = deviceIdentity.SoftwareRevision;

                LoadConfigurations(deviceIdentity.SoftwareRevision);
            }

            short deviceTypeCode = -1;
            if (_DeviceDefinition.DeviceTypeCode != null)
            {
                short.TryParse(_DeviceDefinition.DeviceTypeCode.ToString(), out deviceTypeCode);
            }

            // The vendor is compared as text, using the identity's VendorCode converted with
            // ToString; the type code must equal 78.
            if (_DeviceDefinition.VendorCode == deviceIdentity.VendorCode.ToString() &&
                deviceIdentity.DeviceTypeCode == 78)
            {
                validationResult = DeviceValidationResult.Valid;
                int deviceMajorVersion = _DeviceDefinition.MinVersion;
                // The definition's MaxVersion is stored in deviceMinVersion, and that is the value
                // the device's major version is compared against below.
                deviceMinVersion = _DeviceDefinition.MaxVersion;
            }


            // Example with the stored version 3: major 3 gives Valid, major 2 gives Valid with the
            // older-revision log entry, and major 4 gives WrongMajorRevision.
            if (validationResult == DeviceValidationResult.Valid)
            {
                //Transmitter and DTM Major Revision is same and matching
                if (deviceMinVersion == (int)(deviceIdentity.MajorVersion))
                {
                    validationResult = DeviceValidationResult.Valid;

                    _Log.Debug("DTM1600Application :: deviceValidationResult : Valid Device");
                }
                else if (deviceMinVersion > (int)(deviceIdentity.MajorVersion))
                {
                    validationResult = DeviceValidationResult.Valid;

                    _Log.Debug("DTM1600Application :: deviceValidationResult : Valid Device With Older TransmitterRevision");
                }
                else if (deviceMinVersion < (int)(deviceIdentity.MajorVersion))
                {
                    validationResult = DeviceValidationResult.WrongMajorRevision;

                    _Log.Error("DTM1600Application :: deviceValidationResult : InvalidTransmitterRevision");
                }

            }
            else
            {
                // Reached when the vendor or the type code did not match, whatever the major
                // version.
                validationResult = DeviceValidationResult.WrongDeviceType;
                _Log.Debug("DTM1600Application :: Result : Invalid Device");
            }

            // The result pairs the found identity with the outcome, so callers also get the
            // identity when validation fails.
            retVal = new DeviceValidationCallBackResult(deviceIdentity,
                                                        validationResult);
            return retVal;
        }

        protected void LoadConfigurations(float revision)
        {
            // Above revision 130, every "V0" in the definition's path becomes "V1"; for example
            // "Device_V0.xml" becomes "Device_V1.xml". From ValidateDevice the revision is always
            // above 130.
            _Device.FDADeviceConfigurationPath = _Device != null && revision > 130 ?
                _DeviceDefinition.ClientDeviceDefinition.ConfigurationPath.Replace("V0", "V1") :
                _DeviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            // The device configuration is loaded only when the chosen path is non-empty.
            if (!string.IsNullOrEmpty(_Device.FDADeviceConfigurationPath))
            {
                _Device.FDADeviceConfiguration.Load(_Device.FDADeviceConfigurationPath);
            }


            // Without a data source or its configuration path, the method logs and stops; the
            // device configuration loaded above stays in place.
            if (this._EthernetDataSource == null ||
                this._EthernetDataSource.DataSourceDefinition.ConfigurationPath == null)
            {
                _Log.Error("DTM1600Application :: LoadConfigurations : _HartDataSource or DataSourceDefinition is Null");
                return;
            }

            // The data source path follows the same "V0" to "V1" rule as the device path.
            _EthernetDataSource.ConfigurationPath = revision > 130 ?
                _EthernetDataSource.DataSourceDefinition.ConfigurationPath.Replace("V0", "V1") :
                _EthernetDataSource.DataSourceDefinition.ConfigurationPath;

            // Initialization comes after ConfigurationPath is set, so the data source starts with
            // the path chosen for this revision.
            _EthernetDataSource.Initialize((IChannel)_Channel);
        }
        #endregion DeviceValidation

        #endregion 

 
    }
}
