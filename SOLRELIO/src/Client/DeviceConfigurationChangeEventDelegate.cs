namespace SOLRELIO.Client
{
    /// <summary>
    /// Raised when the device configuration has changed; the handler returns whether it handled
    /// the change.
    /// </summary>
    public delegate bool DeviceConfigurationChangeEventDelegate();
}
