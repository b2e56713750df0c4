namespace SOLRELIO.Controls.Widget
{
    /// <summary>
    /// Values of the FrequencyOutputMode item as the channel mode pages write them: single (dump), quadrature
    /// (focus/spare) and the dual modes with 0, 180, +90 and -90 degrees phase shift.
    /// </summary>
    public enum IODeviceVariableFlowConfigurationOptions
    {
        DumpMode = 0,
        FocusSpareMode = 1,
        Dual0 = 2,
        Dual180 = 3,
        Dual90 = 4,
        Dual270 = 5
    }
}
