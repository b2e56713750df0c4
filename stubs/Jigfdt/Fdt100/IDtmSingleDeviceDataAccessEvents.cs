// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame's side of IDtmSingleDeviceDataAccess: the answers to the DTM's asynchronous item
    /// requests, under the invoke id of the request (SOLRELIO.DTM DeviceDTMBase).
    /// </summary>
    public interface IDtmSingleDeviceDataAccessEvents
    {
        void OnItemListResponse(string invokeId, string itemList);
        void OnReadResponse(string invokeId, string itemList);
        void OnWriteResponse(string invokeId, string itemList);
    }
}
