using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.DataAccess;
using SOLRELIO.Util;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Base of the channels. It keeps the queue of queries, the data sources that use the channel
    /// and the traffic log, and runs the protocol of the derived channel (Run) on a thread of its
    /// own. Run takes the queries one by one with GetNextRequest, sends them, and completes their
    /// AsyncQueryResult; it leaves its loop when _StopMaster is set.
    /// </summary>
    public abstract class ChannelBase : IChannel
    {
        /// <summary>
        /// Number of request/response pairs the traffic log keeps; older ones are dropped.
        /// </summary>
        protected const int MaxTrafficData = 1000;

        protected ILogger _Log;

        protected NamedProperties _ConnectionProperties;

        /// <summary>
        /// Set to end the Run loop.
        /// </summary>
        protected volatile bool _StopMaster;

        /// <summary>
        /// Traffic of the query in progress; Run fills it and EnqueueChannelTrafficData logs it.
        /// </summary>
        protected IOBuffer _CurrTrafficData;

        protected object _TrafficeQueueLock = new object();

        private readonly List<IOBuffer> _TrafficData = new List<IOBuffer>();

        private readonly object _RequestLock = new object();

        private readonly List<IChannelQuery> _Requests = new List<IChannelQuery>();

        private readonly List<IDataSource> _DataSources = new List<IDataSource>();

        private Thread _ChannelThread;

        protected ChannelBase(ILogger logger)
        {
            _Log = logger;
        }

        protected ChannelBase(NamedProperties connectionProperties, ILogger logger)
            : this(logger)
        {
            _ConnectionProperties = connectionProperties;
        }

        #region Properties

        public string Name { get; set; }

        public NamedProperties ConnectionProperties
        {
            get { return _ConnectionProperties; }
        }

        #endregion

        #region Protocol of the derived channel

        public virtual void Initialize(NamedProperties connectionProperties)
        {
            _ConnectionProperties = connectionProperties;
        }

        /// <summary>
        /// Opens the connection to the device; a channel that connects starts its Run thread with
        /// Startup.
        /// </summary>
        public abstract StatusCode Connect(out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// The protocol loop, run on the channel thread until _StopMaster is set.
        /// </summary>
        protected abstract void Run();

        /// <summary>
        /// Closes the connection; the base only ends the Run loop.
        /// </summary>
        public virtual void Shutdown()
        {
            _StopMaster = true;
            WakeUp();
        }

        protected abstract void SetIOBufferRequest();

        protected abstract void SetIOBufferResponse(bool isValid = true);

        /// <summary>
        /// Adapts the query before it is queued (e.g. adds a protocol header); the base leaves it
        /// as it is.
        /// </summary>
        protected virtual void PreProcessRequest(IChannelQuery query)
        {
        }

        /// <summary>
        /// A query that is not valid for the channel is answered at once with Bad.
        /// </summary>
        protected virtual bool IsValidRequest(IChannelQuery query)
        {
            return true;
        }

        #endregion

        #region Channel thread

        /// <summary>
        /// Starts the Run thread unless it is already running.
        /// </summary>
        protected void Startup()
        {
            lock (_RequestLock)
            {
                if (_ChannelThread != null && _ChannelThread.IsAlive)
                {
                    return;
                }

                _StopMaster = false;
                _ChannelThread = new Thread(Run);
                _ChannelThread.IsBackground = true;
                _ChannelThread.Name = "Channel:" + Name;
                _ChannelThread.Start();
            }
        }

        public virtual void Start()
        {
            Startup();
        }

        public virtual void Stop()
        {
            _StopMaster = true;
            WakeUp();
        }

        /// <summary>
        /// Takes the next query, the one with the lowest context priority and, among equal
        /// priorities, the oldest. Waits while the queue is empty; returns null only when the
        /// channel is stopped.
        /// </summary>
        protected IChannelQuery GetNextRequest()
        {
            lock (_RequestLock)
            {
                while (_Requests.Count == 0 && !_StopMaster)
                {
                    Monitor.Wait(_RequestLock, 100);
                }

                if (_Requests.Count == 0)
                {
                    return null;
                }

                IChannelQuery next = _Requests[0];
                foreach (IChannelQuery query in _Requests)
                {
                    if (GetPriority(query) < GetPriority(next))
                    {
                        next = query;
                    }
                }
                _Requests.Remove(next);
                return next;
            }
        }

        private static int GetPriority(IChannelQuery query)
        {
            return (query.Context != null) ? query.Context.Priority : int.MaxValue;
        }

        private void WakeUp()
        {
            lock (_RequestLock)
            {
                Monitor.PulseAll(_RequestLock);
            }
        }

        private static void CompleteWithError(IChannelQuery query, StatusCode statusCode, string info)
        {
            AsyncQueryResult result = query.AsyncResult as AsyncQueryResult;
            if (result != null && !result.IsCompleted)
            {
                result.Response.StatusCode = statusCode;
                result.Response.DiagnosticInfo = new DiagnosticInfo(statusCode, info);
                result.IsCompleted = true;
            }
        }

        #endregion

        #region Data sources

        public virtual void RequestChannel(IDataSource dataSource)
        {
            lock (_DataSources)
            {
                if (dataSource != null && !_DataSources.Contains(dataSource))
                {
                    _DataSources.Add(dataSource);
                }
            }
        }

        /// <summary>
        /// The channel stops when the last data source using it has released it.
        /// </summary>
        public virtual void ReleaseChannel(IDataSource dataSource)
        {
            bool unused;
            lock (_DataSources)
            {
                _DataSources.Remove(dataSource);
                unused = _DataSources.Count == 0;
            }

            if (unused)
            {
                Stop();
            }
        }

        #endregion

        #region Queries

        public IAsyncResult ExecuteQuery(IChannelQuery query)
        {
            Guard.ArgumentNotNull(query, "query");

            AsyncQueryResult result = new AsyncQueryResult();
            query.AsyncResult = result;

            if (_StopMaster)
            {
                CompleteWithError(query, StatusCode.Bad, "Channel " + Name + " is stopped");
                return result;
            }

            if (!IsValidRequest(query))
            {
                CompleteWithError(query, StatusCode.Bad, "Request not valid for channel " + Name);
                return result;
            }

            PreProcessRequest(query);

            lock (_RequestLock)
            {
                _Requests.Add(query);
                Monitor.PulseAll(_RequestLock);
            }

            return result;
        }

        /// <summary>
        /// Queues the query and waits for its response. The wait ends early, with Bad, when the
        /// channel is stopped before the query is answered.
        /// </summary>
        public IChannelResponse ExecuteQuerySync(IChannelQuery query)
        {
            AsyncQueryResult result = (AsyncQueryResult)ExecuteQuery(query);

            while (!result.AsyncWaitHandle.WaitOne(50))
            {
                if (_StopMaster)
                {
                    lock (_RequestLock)
                    {
                        _Requests.Remove(query);
                    }
                    CompleteWithError(query, StatusCode.Bad, "Channel " + Name + " stopped before the response");
                }
            }

            return result.Response;
        }

        /// <summary>
        /// Answers the queued queries of the session with Bad; a query already being sent is not
        /// affected.
        /// </summary>
        public void CancelRequests(string sessionID)
        {
            List<IChannelQuery> cancelled;
            lock (_RequestLock)
            {
                cancelled = _Requests.Where(Q => Q.Context != null && Q.Context.SessionID == sessionID).ToList();
                foreach (IChannelQuery query in cancelled)
                {
                    _Requests.Remove(query);
                }
            }

            foreach (IChannelQuery query in cancelled)
            {
                CompleteWithError(query, StatusCode.Bad, "Request cancelled");
            }
        }

        #endregion

        #region Traffic

        /// <summary>
        /// Adds the traffic of the current query to the log.
        /// </summary>
        protected void EnqueueChannelTrafficData()
        {
            lock (_TrafficeQueueLock)
            {
                if (_CurrTrafficData == null)
                {
                    return;
                }

                _TrafficData.Add(_CurrTrafficData);
                if (_TrafficData.Count > MaxTrafficData)
                {
                    _TrafficData.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Up to count entries of the traffic log from position on (0 is the oldest).
        /// </summary>
        public List<IOBuffer> GetChannelTrafficData(int position, int count)
        {
            lock (_TrafficeQueueLock)
            {
                if (position < 0 || position >= _TrafficData.Count || count <= 0)
                {
                    return new List<IOBuffer>();
                }
                return _TrafficData.GetRange(position, Math.Min(count, _TrafficData.Count - position));
            }
        }

        /// <summary>
        /// The entries of the traffic log whose request was sent between the two times (ticks,
        /// both included).
        /// </summary>
        public List<IOBuffer> GetChannelTrafficData(long startTicks, long endTicks)
        {
            lock (_TrafficeQueueLock)
            {
                return _TrafficData.Where(T => T.RequestData.TimeStamp.Ticks >= startTicks &&
                                               T.RequestData.TimeStamp.Ticks <= endTicks).ToList();
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the channel and answers the queries still queued with Bad. Run shuts the
        /// connection down when it leaves its loop; a channel that never ran is shut down here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            Stop();

            List<IChannelQuery> pending;
            lock (_RequestLock)
            {
                pending = new List<IChannelQuery>(_Requests);
                _Requests.Clear();
            }
            foreach (IChannelQuery query in pending)
            {
                CompleteWithError(query, StatusCode.Bad, "Channel " + Name + " disposed");
            }

            if (_ChannelThread == null || !_ChannelThread.IsAlive)
            {
                Shutdown();
            }
        }

        #endregion
    }
}
