namespace SOLRELIO.DTM
{
    /// <summary>
    /// Verdict of IDPIDTMApplication.ValidateDevice. The parts name the same verdicts differently;
    /// each group of names below is one member:
    /// the device is supported; its software revision is below the DTM's range; above it; or it is
    /// another device.
    /// </summary>
    public enum DeviceValidationResult
    {
        VALIDATION_UNKNOWN = 0,

        Valid = 1,
        ValidDevice = Valid,
        Success = Valid,
        VALIDATION_IS_OK = Valid,

        OlderRevisionFound = 2,
        ValidDeviceWithOlderTransmitterRevision = OlderRevisionFound,
        VALIDATION_NOT_OK_DEVICE_REV_OLDER = OlderRevisionFound,
        NewerDTMIsAvailable = OlderRevisionFound,
        NewerVersionRecommended = OlderRevisionFound,

        NewerRevisonFound = 3,
        ValidDeviceWithNoSoftwareLock = NewerRevisonFound,
        VALIDATION_NOT_OK_DEVICE_REV_NEWER = NewerRevisonFound,
        RollbackOfDeviceSoftware = NewerRevisonFound,
        DeviceMisMatch = NewerRevisonFound,
        WrongMajorRevision = NewerRevisonFound,

        Invalid = 4,
        InvalidDevice = Invalid,
        Fail = Invalid,
        VALIDATION_NOT_OK = Invalid,
        WrongDeviceType = Invalid,
        DevicesDoesnotFallInDTMRange = Invalid,
        InvalidOther = Invalid,
        UpLoadingNotPossible = Invalid
    }
}
