using SOLRELIO.DTM;

namespace SOLRELIO.CIPDTM
{
    /// <summary>
    /// The DTM function (mode) an operation of the EtherNet/IP DTMs runs under: the feature checks
    /// and the writes of a download work on the connected device, i.e. under the online function.
    /// </summary>
    public static class SpendingControl
    {
        public const int PrepareForDownload = DeviceDTMBase.OnlineFunctionId;
    }
}
