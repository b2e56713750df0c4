namespace SOLRELIO.Common
{
    /// <summary>
    /// The network service a client device is attached to (ClientFDADevice.ConnectionService).
    /// </summary>
    public interface INetworkService
    {
    }
}
