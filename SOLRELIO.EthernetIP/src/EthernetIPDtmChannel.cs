using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.DataAccess;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// EtherNet/IP through the FDT frame (connection type "solrelio.dtm.ethernetip"): the DTM owns no
    /// socket, it passes each CIP frame (as EthernetIPFrame.Pack builds it) as one transaction to the
    /// communication the frame handed it (IFdtCommunication), which answers on this channel as its
    /// IFdtCommunicationEvents sink. The reply comes back whole in Response.Data (CIP general status,
    /// additional status size, reply data: the commands read the data from offset 2); its general
    /// status is Response.StatusCode (0 is Good, any other is that error code). A transaction the frame
    /// refuses or does not answer within ResponseTimeout completes with Bad.
    /// After each transaction the data sources holding the channel get their communication status:
    /// Good when the device answered, Bad when it did not.
    /// The communication is set through Communication, or registered in ObjectRegistry (type
    /// IFdtCommunication) by the DTM that received it, under the PORT connection property, else under
    /// the connection type.
    /// Documents exchanged (root FDT, data as hex bytes):
    ///   ConnectRequest              -> ConnectResponse communicationReference | error
    ///   TransactionRequest data     -> TransactionResponse data | error
    ///   DisconnectRequest           -> DisconnectResponse
    /// </summary>
    public class EthernetIPDtmChannel : ChannelBase, IFdtCommunicationEvents
    {
        private readonly Dictionary<string, PendingRequest> _Pending = new Dictionary<string, PendingRequest>();
        private readonly List<DataSource> _EthernetIPDataSources = new List<DataSource>();
        private string _CommunicationReference;

        public EthernetIPDtmChannel(ILogger logger)
            : base(logger)
        {
            ResponseTimeout = 3000;
        }

        /// <summary>
        /// The frame's communication this channel passes the transactions to.
        /// </summary>
        public IFdtCommunication Communication { get; set; }

        /// <summary>
        /// Milliseconds the channel waits for the frame's answer to a request.
        /// </summary>
        public int ResponseTimeout { get; set; }

        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            string error = EnsureConnected();
            if (error != null)
            {
                diagnosticInfo = new DiagnosticInfo(StatusCode.Bad, error);
                return StatusCode.Bad;
            }

            Startup();
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            return StatusCode.Good;
        }

        /// <summary>
        /// A channel the factory keeps runs again when a new data source requests it.
        /// </summary>
        public override void RequestChannel(IDataSource dataSource)
        {
            base.RequestChannel(dataSource);
            lock (_EthernetIPDataSources)
            {
                DataSource source = dataSource as DataSource;
                if (source != null && !_EthernetIPDataSources.Contains(source))
                {
                    _EthernetIPDataSources.Add(source);
                }
            }
            _StopMaster = false;
            Startup();
        }

        public override void ReleaseChannel(IDataSource dataSource)
        {
            lock (_EthernetIPDataSources)
            {
                _EthernetIPDataSources.Remove(dataSource as DataSource);
            }
            base.ReleaseChannel(dataSource);
        }

        protected override void Run()
        {
            while (!_StopMaster)
            {
                IChannelQuery query = GetNextRequest();
                if (query != null)
                {
                    Execute(query);
                }
            }
            Disconnect();
        }

        private void Execute(IChannelQuery query)
        {
            AsyncQueryResult result = query.AsyncResult as AsyncQueryResult;
            byte[] request = query.Data as byte[];

            try
            {
                _CurrTrafficData = new IOBuffer();
                _CurrTrafficData.RequestData.Data = request;
                SetIOBufferRequest();

                string error = "Empty CIP request";
                byte[] reply = (request != null && request.Length > 0) ? Transact(request, out error) : null;
                bool answered = reply != null && reply.Length >= 2;

                _CurrTrafficData.ResponseData.Data = reply;
                SetIOBufferResponse(answered);
                EnqueueChannelTrafficData();

                if (!answered)
                {
                    result.Response.StatusCode = StatusCode.Bad;
                    result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad, error ?? "Incomplete answer from the CIP device");
                    SetCommunicationStatus(DataSourceCommunicationStatus.Bad);
                    return;
                }

                result.Response.StatusCode = (reply[0] == 0) ? StatusCode.Good : new StatusCode(reply[0]);
                result.Response.Data = reply;
                SetCommunicationStatus(DataSourceCommunicationStatus.Good);
            }
            catch (Exception ex)
            {
                _Log.Exception("EthernetIPDtmChannel::Execute: transaction failed on " + Name, ex);
                result.Response.StatusCode = StatusCode.Bad;
                result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad, ex.Message);
            }
            finally
            {
                result.IsCompleted = true;
            }
        }

        /// <summary>
        /// Runs one transaction: the reply as the device sent it, or null (error says why).
        /// </summary>
        private byte[] Transact(byte[] request, out string error)
        {
            error = EnsureConnected();
            if (error != null)
            {
                return null;
            }

            string document = "<FDT><TransactionRequest data=\"" + ToHex(request) + "\"/></FDT>";
            string reference = _CommunicationReference;
            XmlElement response = Request(invokeId => Communication.TransactionRequest(reference, invokeId, document),
                                          "TransactionResponse", out error);
            return (response == null) ? null : FromHex(response.GetAttribute("data"));
        }

        private void SetCommunicationStatus(DataSourceCommunicationStatus status)
        {
            List<DataSource> dataSources;
            lock (_EthernetIPDataSources)
            {
                dataSources = new List<DataSource>(_EthernetIPDataSources);
            }
            foreach (DataSource dataSource in dataSources)
            {
                dataSource.SetCommunicationStatus((int)status);
            }
        }

        private string EnsureConnected()
        {
            if (_CommunicationReference != null)
            {
                return null;
            }

            if (Communication == null && ConnectionProperties != null)
            {
                string key = ConnectionProperties.GetFailSafeString("PORT");
                if (string.IsNullOrEmpty(key))
                {
                    key = ConnectionProperties.GetFailSafeString("CONNECTION_TYPE");
                }
                Communication = ObjectRegistry.GetComponent(key, typeof(IFdtCommunication)) as IFdtCommunication;
            }
            if (Communication == null)
            {
                return "No FDT communication for the EtherNet/IP DTM channel";
            }

            string error;
            XmlElement response = Request(invokeId => Communication.ConnectRequest(this, invokeId, "EtherNetIP", "<FDT><ConnectRequest/></FDT>"),
                                          "ConnectResponse", out error);
            if (response == null)
            {
                return error;
            }
            _CommunicationReference = response.GetAttribute("communicationReference");
            return null;
        }

        private void Disconnect()
        {
            if (_CommunicationReference == null || Communication == null)
            {
                return;
            }

            string error;
            string reference = _CommunicationReference;
            _CommunicationReference = null;
            Request(invokeId => Communication.DisconnectRequest(reference, invokeId), "DisconnectResponse", out error);
        }

        /// <summary>
        /// Sends one request under a new invoke id and waits for the frame's answer to it. Returns the
        /// answer element, or null (error says why) when the frame refused the request, did not answer
        /// in time or answered with an error.
        /// </summary>
        private XmlElement Request(Func<string, bool> send, string responseName, out string error)
        {
            string invokeId = Guid.NewGuid().ToString();
            PendingRequest pending = new PendingRequest();
            lock (_Pending)
            {
                _Pending[invokeId] = pending;
            }

            try
            {
                if (!send(invokeId))
                {
                    error = "The FDT frame refused the request";
                    return null;
                }
                if (!pending.Answered.WaitOne(ResponseTimeout))
                {
                    error = "No answer from the CIP device";
                    return null;
                }
            }
            finally
            {
                lock (_Pending)
                {
                    _Pending.Remove(invokeId);
                }
            }

            XmlDocument document = new XmlDocument();
            document.LoadXml(pending.Response);
            XmlElement element = document.GetElementsByTagName(responseName)[0] as XmlElement;
            if (element == null || element.HasAttribute("error"))
            {
                error = (element == null) ? "Unexpected answer from the FDT frame" : element.GetAttribute("error");
                return null;
            }
            error = null;
            return element;
        }

        private void Answer(string invokeId, string response)
        {
            PendingRequest pending;
            lock (_Pending)
            {
                _Pending.TryGetValue(invokeId, out pending);
            }
            if (pending != null)
            {
                pending.Response = response;
                pending.Answered.Set();
            }
        }

        private static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace('-', ' ');
        }

        private static byte[] FromHex(string text)
        {
            string[] parts = (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] bytes = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                bytes[i] = Convert.ToByte(parts[i], 16);
            }
            return bytes;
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

        #region IFdtCommunicationEvents

        public void OnAbort(string communicationReference)
        {
            if (communicationReference == _CommunicationReference)
            {
                _CommunicationReference = null;
            }
        }

        public void OnConnectResponse(string invokeId, string response)
        {
            Answer(invokeId, response);
        }

        public void OnDisconnectResponse(string invokeId, string response)
        {
            Answer(invokeId, response);
        }

        public void OnTransactionResponse(string invokeId, string response)
        {
            Answer(invokeId, response);
        }

        #endregion

        private sealed class PendingRequest
        {
            public readonly ManualResetEvent Answered = new ManualResetEvent(false);

            public string Response;
        }
    }
}
