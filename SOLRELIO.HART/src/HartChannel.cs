using System;
using System.Collections.Generic;
using System.Threading;

using SOLRELIO.Common;
using SOLRELIO.DataAccess;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Base of the HART channels. A HartCommand queries the channel with its packed bytes (the
    /// command number, or 31 and a 2-byte number for commands above 255, then the request data);
    /// the channel runs one transaction at a time with the device of the HART data source that
    /// holds the channel and answers with the response code (Response.StatusCode.Code), the field
    /// device status (Response.DeviceStatus) and the reply data after the two status bytes
    /// (Response.Data, null when the device sent none). When the device does not answer,
    /// Response.StatusCode stays null.
    /// </summary>
    public abstract class HartChannel : ChannelBase
    {
        /// <summary>
        /// Bit 7 of the first status byte marks a communication error report instead of a
        /// response code.
        /// </summary>
        private const byte CommunicationError = 0x80;

        private readonly List<IHartDataSource> _HartDataSources = new List<IHartDataSource>();
        private readonly object _RunLock = new object();
        private bool _Running;
        private Thread _RunThread;

        protected HartChannel(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The data source the transactions are for: the last one that requested the channel.
        /// </summary>
        protected IHartDataSource CurrentDataSource
        {
            get
            {
                lock (_HartDataSources)
                {
                    return _HartDataSources.Count > 0 ? _HartDataSources[_HartDataSources.Count - 1] : null;
                }
            }
        }

        /// <summary>
        /// The channel runs while a data source holds it; a channel the factory keeps for the port
        /// starts again when a new data source requests it.
        /// </summary>
        public override void RequestChannel(IDataSource dataSource)
        {
            base.RequestChannel(dataSource);
            lock (_HartDataSources)
            {
                IHartDataSource hartDataSource = dataSource as IHartDataSource;
                if (hartDataSource != null && !_HartDataSources.Contains(hartDataSource))
                {
                    _HartDataSources.Add(hartDataSource);
                }
            }
            Start();
        }

        public override void Start()
        {
            lock (_RunLock)
            {
                _StopMaster = false;
                if (!_Running)
                {
                    // A thread that has just stopped is let finish before the next one starts.
                    if (_RunThread != null)
                    {
                        _RunThread.Join();
                    }
                    _Running = true;
                    Startup();
                }
            }
        }

        public override void ReleaseChannel(IDataSource dataSource)
        {
            lock (_HartDataSources)
            {
                _HartDataSources.Remove(dataSource as IHartDataSource);
            }
            base.ReleaseChannel(dataSource);
        }

        protected override void Run()
        {
            _RunThread = Thread.CurrentThread;
            while (true)
            {
                while (!_StopMaster)
                {
                    IChannelQuery query = GetNextRequest();
                    if (query != null)
                    {
                        Execute(query);
                    }
                }
                OnStopped();

                // A data source that requested the channel meanwhile keeps it running.
                lock (_RunLock)
                {
                    if (_StopMaster)
                    {
                        _Running = false;
                        return;
                    }
                }
            }
        }

        private void Execute(IChannelQuery query)
        {
            AsyncQueryResult result = query.AsyncResult as AsyncQueryResult;
            byte[] request = query.Data as byte[];

            try
            {
                if (request == null || request.Length == 0)
                {
                    result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad, "Empty HART request");
                    return;
                }

                byte command = request[0];
                byte[] data = new byte[request.Length - 1];
                Array.Copy(request, 1, data, 0, data.Length);
                int attempts = 1 + Math.Max(0, (query.Context != null) ? query.Context.NumberOfRetry : 0);

                _CurrTrafficData = new IOBuffer();
                _CurrTrafficData.RequestData.Data = request;
                SetIOBufferRequest();

                string error;
                byte[] reply = Transact(CurrentDataSource, command, data, attempts, out error);

                _CurrTrafficData.ResponseData.Data = reply;
                SetIOBufferResponse(reply != null);
                EnqueueChannelTrafficData();

                if (reply == null || reply.Length < 2)
                {
                    result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad, error ?? "No response from the HART device");
                    return;
                }

                result.Response.DeviceStatus = (int)reply[1];
                if ((reply[0] & CommunicationError) != 0)
                {
                    result.Response.StatusCode = StatusCode.Bad;
                    result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad,
                        string.Format("HART device reports communication error 0x{0:X2}", reply[0]));
                    return;
                }

                result.Response.StatusCode = new StatusCode(reply[0]);
                if (reply.Length > 2)
                {
                    byte[] replyData = new byte[reply.Length - 2];
                    Array.Copy(reply, 2, replyData, 0, replyData.Length);
                    result.Response.Data = replyData;
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("HartChannel::Execute: transaction failed on " + Name, ex);
                result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad, ex.Message);
            }
            finally
            {
                result.IsCompleted = true;
            }
        }

        /// <summary>
        /// Runs one HART transaction with the data source's device. Returns the reply data as the
        /// device sent it (the two status bytes first), or null when no valid reply came in the
        /// given number of attempts; error then says why.
        /// </summary>
        protected abstract byte[] Transact(IHartDataSource dataSource, byte command, byte[] data, int attempts, out string error);

        /// <summary>
        /// Called on the channel thread when the channel stops.
        /// </summary>
        protected virtual void OnStopped()
        {
        }

        protected override void SetIOBufferRequest()
        {
            _CurrTrafficData.RequestData.TimeStamp = DateTime.Now;
        }

        protected override void SetIOBufferResponse(bool isValid = true)
        {
            _CurrTrafficData.ResponseData.TimeStamp = DateTime.Now;
            _CurrTrafficData.ResponseData.IsValid = isValid;
        }

        /// <summary>
        /// Master type of the data source's transactions (secondary unless it is a HartDataSource
        /// set to primary).
        /// </summary>
        protected static HartMasterType GetMasterType(IHartDataSource dataSource)
        {
            HartDataSource hartDataSource = dataSource as HartDataSource;
            return (hartDataSource != null) ? hartDataSource.MasterType : HartMasterType.SecondaryMaster;
        }

        /// <summary>
        /// Polling address of the data source's device (0 when it has none).
        /// </summary>
        protected static int GetPollingAddress(IHartDataSource dataSource)
        {
            int address = (dataSource != null) ? dataSource.Address : 0;
            return (address < 0) ? 0 : address;
        }
    }
}
