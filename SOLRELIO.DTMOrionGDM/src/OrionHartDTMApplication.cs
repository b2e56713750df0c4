/*
 * Validates the device connected to a HART DTM against the loaded device definition by subclassing
 * the Orion HART application. ValidateDevice reads the device identity, loads configurations for
 * software revisions above 17, then checks the vendor and device type codes, the board type and
 * device type, and finally the software revision range. The outcome is returned together with the
 * identity. On success, the revision is stored on the device.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.DTMOrion;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrionGDM
{
    /// <summary>    
    /// DTM Hart Application implementation
    /// </summary>
    public class GDMHartDTMApplication : SOLRELIO.DTMOrion.OrionHartDTMApplication
    {
        /// <summary>
        /// Constructor to initiliaze product dtm application object
        /// </summary>
        /// <param name="logger">Reference of ILogger object</param>
        /// <param name="packageInfo">Package assembly information</param>
        public GDMHartDTMApplication(ILogger logger, AssemblyPackageInformation packageInfo)
            : base(logger, packageInfo)
        {
            //Logger instance required to log information if SOLRELIO.Core.Dll is not initialized.
            _Log = logger;
        }

        /// <summary>    
        /// Compare Device Definition properties with Device properties.
        /// </summary>
        /// <returns>Device validation result</returns>
        public override DeviceValidationCallBackResult ValidateDevice()
        {
            _Log.Info("Entering : GDMHartDTMApplication :: ValidateDevice");
            DeviceValidationCallBackResult ret = null;
            DeviceIdentity deviceIdentity = new OrionDeviceFinder(this._Device, this._Log).Find();

            // A device that cannot be identified, or a missing definition, returns null rather
            // than a validation result, so callers must handle null.
            if (_DeviceDefinition == null || deviceIdentity == null)
            {
                return ret;
            }
            // Configurations are loaded before any check passes, so a device above revision 17
            // gets them even if it is rejected below.
            if (deviceIdentity.SoftwareRevision > 17)
            {
                this.LoadConfigurations(deviceIdentity.SoftwareRevision);
            }
            DeviceValidationResult retVal = DeviceValidationResult.VALIDATION_UNKNOWN;
            int minVer = -1;
            int maxVer = -1;
            if (_DeviceDefinition != null && deviceIdentity != null)
            {
                // Codes are compared as strings with the identity's values converted by ToString.
                // A mismatch leaves retVal at VALIDATION_UNKNOWN, which the else branch below
                // turns into VALIDATION_NOT_OK.
                if (_DeviceDefinition.VendorCode == deviceIdentity.VendorCode.ToString())
                {
                    if (_DeviceDefinition.DeviceTypeCode == deviceIdentity.DeviceTypeCode.ToString())
                    {
                        retVal = DeviceValidationResult.VALIDATION_IS_OK;
                        minVer = _DeviceDefinition.MinVersion;
                        maxVer = _DeviceDefinition.MaxVersion;
                        // Matching codes are not enough: only board type 21 with device type "0"
                        // is accepted, and anything else is rejected before the revision check.
                        if (deviceIdentity.BoardType == 21 && deviceIdentity.DeviceType == "0")
                        {
                            _Log.Debug("GDMHartDTMApplication :: ValidateDevice. BoardType is " + deviceIdentity.BoardType + " and DeviceType is " + deviceIdentity.DeviceType);
                            retVal = DeviceValidationResult.VALIDATION_IS_OK;
                        }
                        else
                        {
                            _Log.Debug("GDMHartDTMApplication :: ValidateDevice. Invalid deviceType");
                            retVal = DeviceValidationResult.VALIDATION_NOT_OK;
                        }
                    }
                }
            }

            if (retVal == DeviceValidationResult.VALIDATION_IS_OK)
            {
                // The range is inclusive at both ends. Example with min 10 and max 20: revision 20
                // passes, 9 gives DEVICE_REV_OLDER and 21 gives DEVICE_REV_NEWER.
                if (minVer <= deviceIdentity.SoftwareRevision && maxVer >= deviceIdentity.SoftwareRevision)
                {
                    // The device's SoftwareVersion is set only on this successful path.
                    _Device.SoftwareVersion = deviceIdentity.SoftwareRevision;
                    retVal = DeviceValidationResult.VALIDATION_IS_OK;
                }
                else if (minVer > deviceIdentity.SoftwareRevision)
                {
                    retVal = DeviceValidationResult.VALIDATION_NOT_OK_DEVICE_REV_OLDER;
                }
                else if (maxVer < deviceIdentity.SoftwareRevision)
                {
                    retVal = DeviceValidationResult.VALIDATION_NOT_OK_DEVICE_REV_NEWER;
                }
            }
            else
            {
                _Log.Debug("GDMHartDTMApplication :: ValidateDevice. Invalid device");
                retVal = DeviceValidationResult.VALIDATION_NOT_OK;
            }
            // Every non-null result carries the identity, including rejections.
            ret = new DeviceValidationCallBackResult(deviceIdentity, retVal);
            _Log.Info("Exiting : GDMHartDTMApplication :: ValidateDevice");

            return ret;
        }      
    }
}
