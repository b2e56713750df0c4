namespace SOLRELIO.Network
{
    /// <summary>
    /// Raised when a device goes online (true) or offline (false).
    /// </summary>
    public delegate void OnlineStateChangeEventDelegate(bool state);
}
