using System;
using System.Threading;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Result of a read or write queued on a data source. The data source sets IsCompleted once
    /// the callback has run (or the request was dropped); CancelRequest asks the data source not to
    /// report the request's data.
    /// </summary>
    public class DeviceReadWriteAsyncResult : IAsyncResult
    {
        private volatile bool _IsCompleted;
        private volatile bool _CancelRequest;
        private readonly ManualResetEvent _WaitHandle = new ManualResetEvent(false);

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

        public bool CancelRequest
        {
            get { return _CancelRequest; }
            set { _CancelRequest = value; }
        }

        public bool CompletedSynchronously { get; set; }

        public object AsyncState
        {
            get { return null; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _WaitHandle; }
        }
    }
}
