namespace SOLRELIO.DTM
{
    /// <summary>
    /// Base of the product interfaces (I5700DeviceDtm, IGDMDeviceDtm, ...) through which a DTM's
    /// user interface reaches the DTM object; GenericDeviceDTM implements it.
    /// </summary>
    public interface IDeviceDtm
    {
        void OnUploadFinished();
    }
}
