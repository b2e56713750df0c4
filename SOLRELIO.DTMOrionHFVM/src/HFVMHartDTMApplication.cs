/*
 * Checks whether a connected HART device matches this DTM. OrionDeviceFinder reads the device
 * identity. For revisions above 17, configurations for that revision are loaded. The vendor code,
 * device type code, board type and device type are then compared with the device definition. A
 * matching device's software revision is then placed against the definition's minimum and maximum
 * to give Valid, NewerVersionRecommended or DeviceMisMatch. The method returns null when there is
 * no definition or no identity.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.DTMOrion;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrionHFVM
{
    /// <summary>
    /// Application object for HFVM HART DTM.
    /// </summary>
    public class HFVMHartDTMApplication : OrionHartDTMApplication
    {
        public HFVMHartDTMApplication(ILogger logger, AssemblyPackageInformation packageInfo)
            : base(logger, packageInfo)
        {
            _Log = logger;
        }
        #region ValidateDevice
        public override DeviceValidationCallBackResult ValidateDevice()
        {
            _Log.Info("Entering : HFVMMHartDTMApplication :: ValidateDevice");

            DeviceValidationCallBackResult callBackResult = null;

            OrionDeviceFinder orionDeviceFinder = new OrionDeviceFinder(base.Device, _Log);
            DeviceIdentity identity = orionDeviceFinder.Find();

            // Null is returned, not an Invalid result, when either the definition or the identity
            // is missing.
            if ((_DeviceDefinition == null) || (identity == null))
            {
                return callBackResult;
            }
            // Runs before the definition comparison below, only for revisions greater than 17.
            if (identity.SoftwareRevision > 17)
            {
                base.LoadConfigurations(identity.SoftwareRevision);
            }
            DeviceValidationResult result = DeviceValidationResult.Invalid;
            int softMinVersion = -1;
            int softMaxVersion = -1;
            if (_DeviceDefinition != null)
            {
                // The identity's numeric codes are turned into strings to compare them with the
                // definition.
                if (_DeviceDefinition.VendorCode == identity.VendorCode.ToString())
                {
                    if (_DeviceDefinition.DeviceTypeCode == identity.DeviceTypeCode.ToString())
                    {
                        result = DeviceValidationResult.Valid;
                        softMinVersion = _DeviceDefinition.MinVersion;
                        softMaxVersion = _DeviceDefinition.MaxVersion;
                        // A device stays Valid only with board type 22 and device type "2", "4" or
                        // "8". Any other combination is Invalid, and the range limits stay as read
                        // from the definition.
                        if (identity.BoardType == 22)
                        {
                            if (identity.DeviceType == "2" ||
                               identity.DeviceType == "4" ||
                               identity.DeviceType == "8")
                            {
                                _Log.Debug("HFVMHartDTMApplication :: ValidateDevice. BoardType is "+identity.BoardType+" and DeviceType is "+identity.DeviceType);
                                result = DeviceValidationResult.Valid;
                            }
                            else
                            {
                                _Log.Debug("HFVMHartDTMApplication :: ValidateDevice. Invalid deviceType");
                                result = DeviceValidationResult.Invalid;
                            }
                        }
                        else
                        {
                            _Log.Debug("HFVMHartDTMApplication :: ValidateDevice. Invalid deviceType");
                            result = DeviceValidationResult.Invalid;
                        }
                    }
                }
            }
            if (result == DeviceValidationResult.Valid)
            {
                // For example, with minimum 10 and maximum 20, revision 15 gives Valid and sets
                // the device's software version. Revision 8 gives NewerVersionRecommended, and 25
                // gives DeviceMisMatch.
                if ((softMinVersion <= identity.SoftwareRevision) && (softMaxVersion >= identity.SoftwareRevision))
                {
                    _Device.SoftwareVersion = identity.SoftwareRevision;
                    result = DeviceValidationResult.Valid;
                }
                else if (softMinVersion > identity.SoftwareRevision)
                {
                    result = DeviceValidationResult.NewerVersionRecommended;
                }
                else if (softMaxVersion < identity.SoftwareRevision)
                {
                    result = DeviceValidationResult.DeviceMisMatch;
                }
            }
            else
            {
                _Log.Debug("HFVMHartDTMApplication :: ValidateDevice. Invalid device");
                result = DeviceValidationResult.Invalid;
            }

            // The identity is returned together with every result, including Invalid ones.
            callBackResult = new DeviceValidationCallBackResult(identity, result);
            _Log.Debug("HFVMHartDTMApplication :: ValidateDevice");

            return callBackResult;
        }
        #endregion
    }
}
