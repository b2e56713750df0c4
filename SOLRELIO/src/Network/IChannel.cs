using System;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.DataAccess;

namespace SOLRELIO.Network
{
    /// <summary>
    /// A communication channel to one or more devices (a serial port, a TCP connection, ...).
    /// Data sources request the channel, queue queries on it and release it again. A query is
    /// executed asynchronously: ExecuteQuery returns at once with an AsyncQueryResult that is
    /// completed, with its Response filled, when the device has answered or the query failed.
    /// </summary>
    public interface IChannel : IDisposable
    {
        string Name { get; set; }

        NamedProperties ConnectionProperties { get; }

        void Initialize(NamedProperties connectionProperties);

        StatusCode Connect(out DiagnosticInfo diagnosticInfo);

        void Start();

        void Stop();

        void RequestChannel(IDataSource dataSource);

        void ReleaseChannel(IDataSource dataSource);

        IAsyncResult ExecuteQuery(IChannelQuery query);

        IChannelResponse ExecuteQuerySync(IChannelQuery query);

        void CancelRequests(string sessionID);

        List<IOBuffer> GetChannelTrafficData(int position, int count);

        List<IOBuffer> GetChannelTrafficData(long startTicks, long endTicks);
    }
}
