// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The DTM's side of a communication channel: the channel's answers (GenericDeviceDTM).
    /// </summary>
    public interface IFdtCommunicationEvents
    {
        void OnAbort(string communicationReference);
        void OnConnectResponse(string invokeId, string response);
        void OnDisconnectResponse(string invokeId, string response);
        void OnTransactionResponse(string invokeId, string response);
    }
}
