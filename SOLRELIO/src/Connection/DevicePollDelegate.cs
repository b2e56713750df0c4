namespace SOLRELIO.Connection
{
    /// <summary>
    /// Progress and completion of a device poll.
    /// </summary>
    public delegate void DevicePollDelegate(object sender, DevicePollEventArgs args);
}
