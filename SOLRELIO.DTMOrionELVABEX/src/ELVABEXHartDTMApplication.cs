/*
 * Validates a connected device for the ELVABEX HART DTM by reading its identity through
 * OrionDeviceFinder and checking it against the loaded device definition. Vendor and device type
 * codes must match the definition. Boards of type 21 must also report device type 1, 2 or 4. The
 * software revision is then compared with the definition's version range to pick the
 * DeviceValidationResult that is returned with the device.
 */
using SOLRELIO.Core;
using SOLRELIO.Util;

using SOLRELIO.DTM;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

using Util = SOLRELIO.Util;
using SOLRELIO.DTMOrion;

namespace SOLRELIO.DTMOrionELVABEX
{
    public class ELVABEXHartDTMApplication : OrionHartDTMApplication
    {
        public ELVABEXHartDTMApplication(ILogger logger, AssemblyPackageInformation packageInfo) : base(logger, packageInfo)
        {
            _Log = logger;
        }

        /// <summary>
        /// Validate the device
        /// </summary>
        /// <returns>A device validation callback result object</returns>
        public override DeviceValidationCallBackResult ValidateDevice()
        {
            _Log.Info("Entering : ELVABEXHartDTMApplication :: ValidateDevice");

            DeviceValidationCallBackResult validationResult = null;
            var device = new OrionDeviceFinder(this.Device, _Log).Find();
            

            // Returns null, not a result object, when the definition or the device cannot be
            // found.
            if (_DeviceDefinition == null || device == null) { return validationResult; }

            // Load all configurations if SoftwareRevision is greater then 17.
            if (device.SoftwareRevision > Constants.SoftwareRevision17)
            {
                // Configuration loading happens before the checks below and depends only on the
                // revision, not on whether the device later validates.
                LoadConfigurations(device.SoftwareRevision);
            }

            DeviceValidationResult result = DeviceValidationResult.UpLoadingNotPossible;

            int minVersion = -1;
            int maxVersion = -1;

            if (_DeviceDefinition != null)
            {
                // Codes are compared as strings, so the device's values go through ToString to
                // match the definition's format.
                if (_DeviceDefinition.VendorCode == device.VendorCode.ToString())
                {
                    if (_DeviceDefinition.DeviceTypeCode == device.DeviceTypeCode.ToString())
                    {
                        result = DeviceValidationResult.Success;

                        minVersion = _DeviceDefinition.MinVersion;
                        maxVersion = _DeviceDefinition.MaxVersion;
                        
                        //T80 Specific change.
                        if (device.BoardType == 21)
                        {
                            // This device-type check runs only for this board type and can turn an
                            // earlier match into DevicesDoesnotFallInDTMRange.
                            if (device.DeviceType == "1" || device.DeviceType == "2" || device.DeviceType == "4")
                            {
                                _Log.Debug("ELVABEXHartDTMApplication :: ValidateDevice. BoardType is " + device.BoardType + " and DeviceType is " + device.DeviceType);
                                result = DeviceValidationResult.Success;
                            }
                            else
                            {
                                _Log.Debug("ELVABEXHartDTMApplication :: ValidateDevice. Invalid deviceType");
                                result = DeviceValidationResult.DevicesDoesnotFallInDTMRange;
                            }
                        }
                    }
                }
            }

            if (result == DeviceValidationResult.Success)
            {
                // The range is inclusive. With MinVersion 10 and MaxVersion 20, revision 15
                // succeeds and is stored on _Device, 5 yields NewerDTMIsAvailable, and 25 yields
                // RollbackOfDeviceSoftware.
                if (minVersion <= device.SoftwareRevision && maxVersion >= device.SoftwareRevision)
                {
                    _Device.SoftwareVersion = device.SoftwareRevision;
                    result = DeviceValidationResult.Success;
                }
                else if (minVersion > device.SoftwareRevision)
                {
                    result = DeviceValidationResult.NewerDTMIsAvailable;
                }
                else if (maxVersion < device.SoftwareRevision)
                {
                    result = DeviceValidationResult.RollbackOfDeviceSoftware;
                }
            }
            else
            {
                // Any non-success that reaches here, whether from a code mismatch or the board
                // check, is reported as DevicesDoesnotFallInDTMRange.
                _Log.Debug("ELVABEXHartDTMApplication :: ValidateDevice. Invalid device");
                result = DeviceValidationResult.DevicesDoesnotFallInDTMRange;
            }

            validationResult = new DeviceValidationCallBackResult(device, result);

            _Log.Info("Exiting : ELVABEXHartDTMApplication :: ValidateDevice");

            return validationResult;
        }
    }//ELVABEXHartDTMApplication
}//SOLRELIO.DTMOrionELVABEX
