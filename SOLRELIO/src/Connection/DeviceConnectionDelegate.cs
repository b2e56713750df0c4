namespace SOLRELIO.Connection
{
    /// <summary>
    /// Progress and completion of a device connection.
    /// </summary>
    public delegate void DeviceConnectionDelegate(object sender, DeviceConnectionEventArgs args);
}
