using System;
using System.Threading;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Result of a query queued on a channel. The channel fills Response and sets IsCompleted;
    /// the caller polls IsCompleted or waits on AsyncWaitHandle. A caller that gives up (time-out)
    /// may set IsCompleted itself.
    /// </summary>
    public class AsyncQueryResult : IAsyncResult
    {
        private volatile bool _IsCompleted;
        private readonly ManualResetEvent _WaitHandle = new ManualResetEvent(false);

        public AsyncQueryResult()
        {
            Response = new ChannelResponse();
        }

        public IChannelResponse Response { get; set; }

        /// <summary>
        /// Number of times the query has been sent again after a failed attempt.
        /// </summary>
        public int RetryCount { get; set; }

        public bool IsCompleted
        {
            get { return _IsCompleted; }
            set
            {
                _IsCompleted = value;
                if (value)
                {
                    _WaitHandle.Set();
                }
                else
                {
                    _WaitHandle.Reset();
                }
            }
        }

        public object AsyncState
        {
            get { return null; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _WaitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }
    }
}
