using System.Collections.Generic;

namespace SOLRELIO.Connection
{
    /// <summary>
    /// The network channels a connection service has open; they are closed together.
    /// </summary>
    public class ServerConnectionList : List<INetworkChannel>
    {
    }
}
