using Jigfdt.Fdt100;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The FDT 2 interfaces added on top of IGenericDeviceDTM (GenericDeviceDTM2).
    /// </summary>
    public interface IGenericDeviceDTM2 : IGenericDeviceDTM, IDtm2, IDtmInformation2, IFdtCommunicationEvents2,
        IDtmSingleDeviceDataAccess, IDtmSingleInstanceDataAccess
    {
    }
}
