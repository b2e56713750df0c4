namespace SOLRELIO.Core
{
    /// <summary>
    /// Names of controls that the 5700 wizard pages look up by name (element.ToString()).
    /// </summary>
    public enum DPIUIElement
    {
        SmartVerificationStarted
    }
}
