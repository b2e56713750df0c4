/*
 * Checks a device found on the HART channel against the registered Orion definition and loads
 * configuration files chosen by the device's software revision. ValidateDevice reads the device's
 * identity with a finder over _Device and looks up the definition by device name. It compares
 * vendor, device type and board type codes, narrows the result by board and device type, and
 * finally checks the software revision range. It returns the identity together with the outcome.
 * LoadConfigurations picks and loads the device configuration, then points the HART data source at
 * the matching path and initializes it on _Channel.
 */
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.HARTDTM;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// HART application that checks a found device against its registered definition and loads
    /// revision-specific configuration.
    /// </summary>
    public class OrionHartDTMApplication : HartDTMApplication
    {
        public OrionHartDTMApplication(ILogger logger, Core.AssemblyPackageInformation packageInfo) : base(logger, packageInfo)
        {
            // The same logger given to the base constructor is also kept in _Log here.
            _Log = logger;
        }

        /// <summary>
        /// Vendor code, device type code and board type must all match the definition; the device
        /// type is then checked per board type and the software revision against the definition
        /// range.
        /// </summary>
        public override DeviceValidationCallBackResult ValidateDevice()
        {
            _Log.Info("Entering : OrionHartDTMApplication :: ValidateDevice");

            // Find must return an identity, since its fields are read below with no null check.
            var finder = new OrionDeviceFinder(_Device, _Log);
            var deviceIdentity = finder.Find();
            // Starting at Fail means any mismatch in the nested checks below only has to leave
            // this value alone; no else branch is needed for each failed comparison.
            DeviceValidationResult validationResult = DeviceValidationResult.Fail;
            // A device name with no registered definition, or one of another definition type,
            // leads to Fail.
            OrionDTMDeviceDefinition deviceDefinition = DeviceRegistry.GetDeviceDefinition(deviceIdentity.DeviceName) as OrionDTMDeviceDefinition;
            // The -1 bounds survive only when a definition check fails, and in that case the
            // revision range is never consulted.
            int minRevision = -1;
            int maxRevision = -1;
            if (deviceDefinition != null)
            {
                // The codes are compared as text, so the definition must hold exactly the string
                // that ToString gives for the identity's value.
                if (deviceDefinition.VendorCode == deviceIdentity.VendorCode.ToString())
                {
                    if (deviceDefinition.DeviceTypeCode == deviceIdentity.DeviceTypeCode.ToString())
                    {
                        if ((deviceDefinition.BoardType == deviceIdentity.BoardType.ToString()))
                        {
                            // Success is provisional. The board-type branches below may turn it
                            // back to Fail, while a board type other than 0x15 or 0x16 keeps
                            // Success after the three code matches.
                            validationResult = DeviceValidationResult.Success;
                            minRevision = deviceDefinition.MinVersion;
                            maxRevision = deviceDefinition.MaxVersion;
                            // On board 0x15, device types 1, 2 and 4 are all accepted only by a
                            // definition with device type "1"; type 0 needs an exact match.
                            if (deviceIdentity.BoardType == 0x15)
                            {
                                if (deviceIdentity.DeviceType == "0")
                                {
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. BoardType is " + deviceIdentity.BoardType + " and DeviceType is " + deviceIdentity.DeviceType);
                                    if (deviceDefinition.DeviceType != deviceIdentity.DeviceType.ToString())
                                    {
                                        validationResult = DeviceValidationResult.Fail;
                                    }
                                }
                                else if (deviceIdentity.DeviceType == "1" || deviceIdentity.DeviceType == "2" || deviceIdentity.DeviceType == "4")
                                {
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. BoardType is " + deviceIdentity.BoardType + " and DeviceType is " + deviceIdentity.DeviceType);
                                    if (deviceDefinition.DeviceType == "1")
                                    {
                                        validationResult = DeviceValidationResult.Success;
                                    }
                                    else
                                    {
                                        validationResult = DeviceValidationResult.Fail;
                                    }
                                }
                                else
                                {
                                    // Any other device type on this board, for example "8", fails
                                    // here even if a definition names that type.
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. Invalid deviceType");
                                    validationResult = DeviceValidationResult.Fail;
                                }
                            }
                            else if (deviceIdentity.BoardType == 0x16)
                            {
                                // Board 0x16 groups device types differently from 0x15: types 0
                                // and 1 each need an exact match, and types 2, 4 and 8 are
                                // accepted only by a definition with device type "2".
                                if (deviceIdentity.DeviceType == "0")
                                {
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. BoardType is " + deviceIdentity.BoardType + " and DeviceType is " + deviceIdentity.DeviceType);
                                    if (deviceDefinition.DeviceType != deviceIdentity.DeviceType.ToString())
                                    {
                                        validationResult = DeviceValidationResult.Fail;
                                    }
                                }
                                else if (deviceIdentity.DeviceType == "1")
                                {
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. BoardType is " + deviceIdentity.BoardType + " and DeviceType is " + deviceIdentity.DeviceType);
                                    if (deviceDefinition.DeviceType != deviceIdentity.DeviceType.ToString())
                                    {
                                        validationResult = DeviceValidationResult.Fail;
                                    }
                                }
                                else if (deviceIdentity.DeviceType == "2" || deviceIdentity.DeviceType == "4" || deviceIdentity.DeviceType == "8")
                                {
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. BoardType is " + deviceIdentity.BoardType + " and DeviceType is " + deviceIdentity.DeviceType);
                                    if (deviceDefinition.DeviceType == "2")
                                    {
                                        validationResult = DeviceValidationResult.Success;
                                    }
                                    else
                                    {
                                        validationResult = DeviceValidationResult.Fail;
                                    }
                                }
                                else
                                {
                                    _Log.Debug("OrionHartDTMApplication :: ValidateDevice. Invalid deviceType");
                                    validationResult = DeviceValidationResult.Fail;
                                }
                            }
                        }
                    }
                }
            }

            // A revision below the range gives OlderRevisionFound and one above gives
            // NewerRevisonFound, so a type match can still end without Success.
            if (validationResult == DeviceValidationResult.Success)
            {
                // Both bounds are inclusive. With MinVersion 3 and MaxVersion 7, revisions 3 to 7
                // keep Success, revision 2 gives OlderRevisionFound and revision 9 gives
                // NewerRevisonFound.
                if (minRevision <= deviceIdentity.SoftwareRevision && maxRevision >= deviceIdentity.SoftwareRevision)
                {
                    validationResult = DeviceValidationResult.Success;
                }
                else if (minRevision > deviceIdentity.SoftwareRevision)
                {
                    validationResult = DeviceValidationResult.OlderRevisionFound;
                }
                else if (maxRevision < deviceIdentity.SoftwareRevision)
                {
                    validationResult = DeviceValidationResult.NewerRevisonFound;
                }
            }
            else
            {
                // This branch is reached for every failed name, vendor, device type code, board
                // type or device type check.
                _Log.Debug("OrionHartDTMApplication :: ValidateDevice. Invalid device");
                validationResult = DeviceValidationResult.Fail;
            }
            
            // The found identity is returned even on Fail, so the caller has the detected values
            // along with the outcome.
            DeviceValidationCallBackResult deviceValidationResult = new DeviceValidationCallBackResult(deviceIdentity, validationResult);
            _Log.Info("Exiting : OrionHartDTMApplication :: ValidateDevice");
            return deviceValidationResult;
        }

        /// <summary>
        /// Revision 17 still uses the definition's paths unchanged, and the switch starts at 18.
        /// _DeviceDefinition and its ClientDeviceDefinition must already be set, because they are
        /// read here before any check.
        /// </summary>
        protected void LoadConfigurations(int revision)
        {
            // Revisions above 17 use the configuration path with every '0' character replaced by
            // '1', not just one digit. _Device is used on the left before its null check runs.
            _Device.FDADeviceConfigurationPath = (_Device != null) && ((revision) > 17) ? _DeviceDefinition.ClientDeviceDefinition.ConfigurationPath.Replace('0', '1') : _DeviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            // The path is read back after it is assigned. An empty path skips the device load but
            // does not stop the data source setup below.
            var filePath = _Device.FDADeviceConfigurationPath;
            if (!string.IsNullOrEmpty(filePath))
            {
                _Device.FDADeviceConfiguration.Load(filePath);
            }

            // Without a data source or its definition, the method ends after the device
            // configuration step, and the data source keeps its previous path and is not
            // initialized.
            if (_HartDataSource == null || _HartDataSource.DataSourceDefinition == null)
                return;

            // The data source path follows the same rule as the device path, so both must change
            // together.
            _HartDataSource.ConfigurationPath = (revision) > 17 ? _HartDataSource.DataSourceDefinition.ConfigurationPath.Replace("0", "1") : _HartDataSource.DataSourceDefinition.ConfigurationPath;
            // Initialize runs after ConfigurationPath is assigned, so the data source starts with
            // the path chosen for this revision.
            _HartDataSource.Initialize(_Channel);
        }

    }
}
