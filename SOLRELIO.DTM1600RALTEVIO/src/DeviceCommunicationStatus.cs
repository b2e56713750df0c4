using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// The communication states of the 1600E UI device (IDevice.DeviceCommunicationStatus, set by the DTM's ActiveX
    /// control from the DTM's online state) the trend chart checks before it samples.
    /// </summary>
    public static class DeviceCommunicationStatus
    {
        public const int Disconnected = CommunicationStatus.Offline;
    }
}
