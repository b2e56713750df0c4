namespace SOLRELIO.Display
{
    /// <summary>
    /// Values of the burst message trigger mode items (BurstMessageTriggerModeIndex0..2).
    /// </summary>
    public enum BurstTriggerModes
    {
        Continuous = 0
    }
}
