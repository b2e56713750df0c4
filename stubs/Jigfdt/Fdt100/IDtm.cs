// Stand-in for the FDT frame's interop interfaces (Jigfdt), with only the members this tree uses,
// written from the callers.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The DTM's main interface, called by the frame (GenericDeviceDTM); the ActiveX controls get
    /// the DTM as this type in Init.
    /// </summary>
    public interface IDtm
    {
        bool Environment(string systemTag, IFdtContainer container);
        bool PrepareToRelease();
        bool InitNew(string deviceType);
        bool Config(string userInfo);
        bool SetCommunication(IFdtCommunication communication);
        bool PrepareToReleaseCommunication();
        bool ReleaseCommunication();
        bool PrepareToDelete();
        bool SetLanguage(int languageId);
        string GetFunctions(string operationPhaseXML);
        bool InvokeFunctionRequest(string invokeId, string functionXML);
        bool PrivateDialogEnabled(bool enabled);
    }
}
