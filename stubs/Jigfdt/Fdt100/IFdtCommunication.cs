// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame's communication channel, handed to the DTM in IDtm.SetCommunication. A connect request
    /// names the sink that gets OnConnectResponse(2), OnTransactionResponse, OnDisconnectResponse and
    /// OnAbort; the connect response gives the communication reference the other requests name. Each
    /// request returns whether the channel accepted it; its answer arrives on the sink under the same
    /// invoke id.
    /// </summary>
    public interface IFdtCommunication
    {
        bool ConnectRequest(IFdtCommunicationEvents communicationEventSink, string invokeId, string protocolId, string fdtXmlDocument);
        bool DisconnectRequest(string communicationReference, string invokeId);
        bool TransactionRequest(string communicationReference, string invokeId, string xmlDocument);
    }
}
