// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Connect response that also carries the parent channel's information (GenericDeviceDTM2).
    /// </summary>
    public interface IFdtCommunicationEvents2
    {
        void OnConnectResponse2(string invokeId, string parentinformation, string response);
    }
}
