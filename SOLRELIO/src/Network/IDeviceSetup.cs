namespace SOLRELIO.Network
{
    /// <summary>
    /// Device specific setup run by a connector once it has built the data source of a device.
    /// </summary>
    public interface IDeviceSetup
    {
        void SetupDevice(IDataSourceConnector connector);
    }
}
