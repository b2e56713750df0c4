/*
 * Contract for a device's data source: synchronous reads and writes in array, collection and
 * single-item forms, queued reads and writes completed through callbacks, cancellation by session,
 * and access to cached data, communication status and logged channel traffic.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DataAccess;

namespace SOLRELIO.Network
{
    /// <summary>
    /// The source of a device's data: reads and writes items over the device's channel, directly
    /// or queued (the async calls), and keeps the cache and the communication status.
    /// </summary>
    public interface IDataSource : IDisposable
    {
        string DeviceID { get; }

        DeviceIdentity Identity { get; set; }

        IChannel Channel { get; }

        /// <summary>
        /// Three read shapes (parallel arrays, collections, or a single item), each also returning
        /// an overall StatusCode.
        /// </summary>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResult[] values, out DiagnosticInfo[] diagnosticInfos);

        StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection);

        StatusCode Read(OperationContext context, Item itemToRead,
            out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// The array form takes results and diagnostics by ref, so the caller passes arrays that
        /// the implementation may fill or replace.
        /// </summary>
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos);

        StatusCode Write(OperationContext context, ItemValue itemToWrite,
            out ItemResult result, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// Returns an IAsyncResult at once; the outcome arrives through the callback.
        /// </summary>
        IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWritecallback);

        /// <summary>
        /// Cancels the queued requests that belong to one session ID.
        /// </summary>
        void CancelRequests(string sessionID);

        void Disconnect();

        void ExpireAllCachedData();

        int GetCommunicationStatus();

        /// <summary>
        /// Traffic entries are IOBuffer records, the request and response pairs a channel master
        /// fills; they are selected by position and count or by a tick range.
        /// </summary>
        List<IOBuffer> GetChannelTrafficData(int position, int count);

        List<IOBuffer> GetChannelTrafficData(long startTicks, long endTicks);
    }
}
