using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;

namespace SOLRELIO.Connection
{
    /// <summary>
    /// A network the devices are reached through: it polls for devices and hands out connectors.
    /// </summary>
    public interface INetworkChannel
    {
        void Open(string connectionString);

        void Close();

        StatusCode Poll(string connectionString, IDPIApplication solrelioApplication, out IDeviceFinder deviceFinder);

        StatusCode Connect(string connectionString, IDPIApplication solrelioApplication, out IDataSourceConnector deviceConnector);
    }
}
