using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Connects one device: Initialize takes the connection properties, Connect finds the device,
    /// opens its channel and builds its data source. Progress is given as time remaining.
    /// </summary>
    public interface IDataSourceConnector
    {
        bool IsConnected { get; }

        int MaxTime { get; }

        string ConnectedDeviceString { get; }

        NamedProperties ConnectionProperties { get; }

        IDataSource DataSource { get; }

        DiagnosticInfo DiagnosticInfo { get; }

        DeviceIdentity Identity { get; }

        object SessionID { get; set; }

        IDeviceSetup DeviceSetup { get; set; }

        StatusCode Initialize(NamedProperties connectionProperties);

        DiagnosticInfo Connect();

        int GetTimeRemaining();
    }
}
