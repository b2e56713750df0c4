using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The FDT 1 interfaces a device DTM offers the frame; GenericDeviceDTM implements each of them
    /// by forwarding to its DeviceDTMBase.
    /// </summary>
    public interface IGenericDeviceDTM : IDtm, IDtmInformation, UCOMIPersistPropertyBag, UCOMIPersist, UCOMIPersistStreamInit,
        IDtmImportExport, IFdtEvents, IFdtCommunicationEvents, IDtmDocumentation, IDtmDiagnosis, IDtmActiveXInformation,
        IDtmParameter, IDtmOnlineParameter, IDtmOnlineDiagnosis, IDtmChannel
    {
    }
}
