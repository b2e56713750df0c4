using System;
using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// A request to a channel, see <see cref="IChannelQuery"/>. Delays are in milliseconds.
    /// </summary>
    public class ChannelQuery : IChannelQuery
    {
        public OperationContext Context { get; set; }

        public object Data { get; set; }

        public int Delay { get; set; }

        public int RetryDelay { get; set; }

        public IAsyncResult AsyncResult { get; set; }
    }
}
