using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// The answer to a channel query, see <see cref="IChannelResponse"/>. StatusCode stays null
    /// until the channel has answered.
    /// </summary>
    public class ChannelResponse : IChannelResponse
    {
        public StatusCode StatusCode { get; set; }

        public DiagnosticInfo DiagnosticInfo { get; set; }

        public byte[] Data { get; set; }

        public object DeviceStatus { get; set; }
    }
}
