using System;
using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// One request to a channel: the bytes to send, the context (priority, session, retries) and
    /// the delays; the channel sets AsyncResult when the query is queued.
    /// </summary>
    public interface IChannelQuery
    {
        OperationContext Context { get; set; }

        object Data { get; set; }

        int Delay { get; set; }

        int RetryDelay { get; set; }

        IAsyncResult AsyncResult { get; set; }
    }
}
