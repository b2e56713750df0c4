using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// The answer to a channel query: the status of the transaction, the reply bytes and, where
    /// the protocol has one, the device status of the reply.
    /// </summary>
    public interface IChannelResponse
    {
        StatusCode StatusCode { get; set; }

        DiagnosticInfo DiagnosticInfo { get; set; }

        byte[] Data { get; set; }

        object DeviceStatus { get; set; }
    }
}
