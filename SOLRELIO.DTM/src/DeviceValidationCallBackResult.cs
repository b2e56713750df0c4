using SOLRELIO.Common;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// What IDPIDTMApplication.ValidateDevice found: the identity read from the device and the verdict.
    /// </summary>
    public class DeviceValidationCallBackResult
    {
        public DeviceValidationCallBackResult(DeviceIdentity deviceIdentity, DeviceValidationResult result)
        {
            DeviceIdentity = deviceIdentity;
            Result = result;
        }

        public DeviceIdentity DeviceIdentity { get; private set; }

        public DeviceValidationResult Result { get; private set; }
    }
}
