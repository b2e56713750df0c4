using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.Connection
{
    /// <summary>
    /// Polls for devices, connects data sources and sets up the device of a connected data source.
    /// </summary>
    public interface IConnectionService
    {
        StatusCode ConnectDevice(string serverUrl, string deviceConnectionString, out IDataSourceConnector deviceConnection);

        StatusCode Poll(string serverUrl, string deviceConnectionString, out IDeviceFinder finder);

        IDevice SetupDevice(IDataSource dataSource);
    }
}
