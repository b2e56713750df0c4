// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame's side of a DTM: the DTM gets it from the container handed over in IDtm.Environment
    /// and reports through it what the frame asked for asynchronously (upload, download, invoked
    /// functions), its online state, errors for the user and progress (SOLRELIO.DTM DeviceDTMBase).
    /// </summary>
    public interface IDtmEvents
    {
        void OnDownloadFinished(string systemTag, string invokeId, bool success);
        void OnUploadFinished(string systemTag, string invokeId, bool success);
        void OnErrorMessage(string systemTag, string errorMessage);
        void OnProgress(string systemTag, short percent, string description, bool show);
        void OnOnlineStateChanged(string systemTag, bool online);
        void OnInvokedFunctionFinished(string invokeId, bool success);
    }
}
