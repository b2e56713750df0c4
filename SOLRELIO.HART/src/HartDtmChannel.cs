/*
 * Runs HART transactions as small XML documents through an FDT frame's communication object
 * instead of a port. EnsureConnected finds the communication, sends a ConnectRequest once and
 * keeps the communication reference. Transact and OnStopped then send their documents under that
 * reference. Every send goes through Request, which registers an invoke id in _Pending, sends, and
 * blocks until the frame's event method passes the matching answer to Answer or the timeout ends.
 * The reference is the shared connection state: a good connect sets it, and OnStopped and OnAbort
 * clear it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;

using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// HART through the FDT frame (ConnectionType.HARTDTM): the DTM does not own a port, it passes
    /// each transaction to the communication the frame handed it (IFdtCommunication), which
    /// answers on this channel as its IFdtCommunicationEvents sink.
    /// The communication is set through Communication, or registered in ObjectRegistry under the
    /// PORT connection property (type IFdtCommunication) by the DTM that received it.
    /// Documents exchanged (root FDT):
    ///   ConnectRequest shortAddress primaryMaster          -> ConnectResponse communicationReference | error
    ///   TransactionRequest commandNumber data (hex bytes)  -> TransactionResponse responseCode deviceStatus data | error
    ///   DisconnectRequest                                  -> DisconnectResponse
    /// </summary>
    public class HartDtmChannel : HartChannel, IFdtCommunicationEvents
    {
        /// <summary>
        /// The longest wait, in milliseconds, for the frame's answer to any single request.
        /// </summary>
        private const int ResponseTimeout = 10000;

        /// <summary>
        /// Requests waiting for an answer, keyed by invoke id. Request and Answer both lock it.
        /// </summary>
        private readonly Dictionary<string, PendingRequest> _Pending = new Dictionary<string, PendingRequest>();
        /// <summary>
        /// A non-null value means connected, and EnsureConnected connects only while it is null.
        /// </summary>
        private string _CommunicationReference;

        public HartDtmChannel(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The frame's communication this channel passes the transactions to.
        /// </summary>
        public IFdtCommunication Communication { get; set; }

        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            // Connects for the current data source. EnsureConnected returns null on success or the
            // error text on failure.
            string error = EnsureConnected(CurrentDataSource);
            diagnosticInfo = (error == null) ? new DiagnosticInfo(StatusCode.Good) : new DiagnosticInfo(StatusCode.Bad, error);
            return (error == null) ? StatusCode.Good : StatusCode.Bad;
        }

        protected override byte[] Transact(IHartDataSource dataSource, byte command, byte[] data, int attempts, out string error)
        {
            error = EnsureConnected(dataSource);
            if (error != null)
            {
                return null;
            }

            // Data goes as hex: bytes 0x0A and 0xFF become data="0A FF", and the command goes as
            // its decimal number.
            string request = string.Format(CultureInfo.InvariantCulture,
                "<FDT><TransactionRequest commandNumber=\"{0}\" data=\"{1}\"/></FDT>", command, ToHex(data));

            // Each attempt is a new request with a new invoke id. A refused request, a missing
            // answer or an error answer tries again, and after the last attempt null comes back
            // with that attempt's error. With attempts 0 nothing is sent and error stays null.
            for (int attempt = 0; attempt < attempts; attempt++)
            {
                XmlElement response = Request(invokeId => Communication.TransactionRequest(_CommunicationReference, invokeId, request),
                                              "TransactionResponse", out error);
                if (response == null)
                {
                    continue;
                }

                byte[] replyData = FromHex(response.GetAttribute("data"));
                // The reply is the response code, then the device status, then the data. For
                // example, responseCode 0, deviceStatus 64 and data "01 02" give 0, 64, 1, 2.
                byte[] reply = new byte[2 + replyData.Length];
                reply[0] = Convert.ToByte(response.GetAttribute("responseCode"), CultureInfo.InvariantCulture);
                reply[1] = Convert.ToByte(response.GetAttribute("deviceStatus"), CultureInfo.InvariantCulture);
                Array.Copy(replyData, 0, reply, 2, replyData.Length);
                return reply;
            }
            return null;
        }

        protected override void OnStopped()
        {
            if (_CommunicationReference == null || Communication == null)
            {
                return;
            }

            string error;
            // The reference is cleared before disconnecting, so the channel counts as disconnected
            // whatever the frame answers, and a later EnsureConnected connects again.
            string reference = _CommunicationReference;
            _CommunicationReference = null;
            Request(invokeId => Communication.DisconnectRequest(reference, invokeId), "DisconnectResponse", out error);
        }

        private string EnsureConnected(IHartDataSource dataSource)
        {
            if (_CommunicationReference != null)
            {
                return null;
            }

            // When no communication is set, it is looked up under the PORT property, or under
            // ConnectionType.HARTDTM when that property is empty. The result is kept for later
            // calls.
            if (Communication == null && ConnectionProperties != null)
            {
                string key = ConnectionProperties.GetFailSafeString(ConnectionParams.PORT);
                Communication = ObjectRegistry.GetComponent(string.IsNullOrEmpty(key) ? SOLRELIO.Common.ConnectionType.HARTDTM : key,
                                                            typeof(IFdtCommunication)) as IFdtCommunication;
            }
            if (Communication == null)
            {
                return "No FDT communication for the HART DTM channel";
            }

            // Uses the polling address of the data source. Without a data source it uses the
            // ADDRESS property as a number, or 0 when that property is empty.
            int address = (dataSource != null) ? GetPollingAddress(dataSource)
                        : ((ConnectionProperties != null && !string.IsNullOrEmpty(ConnectionProperties.GetFailSafeString(ConnectionParams.ADDRESS)))
                            ? Convert.ToInt32(ConnectionProperties.GetFailSafeString(ConnectionParams.ADDRESS)) : 0);
            string document = string.Format(CultureInfo.InvariantCulture,
                "<FDT><ConnectRequest shortAddress=\"{0}\" primaryMaster=\"{1}\"/></FDT>",
                address, GetMasterType(dataSource) == HartMasterType.PrimaryMaster ? "true" : "false");

            string error;
            // Passes this channel as the events sink, so the frame's answers come back to
            // OnConnectResponse.
            XmlElement response = Request(invokeId => Communication.ConnectRequest(this, invokeId, "HART", document), "ConnectResponse", out error);
            if (response == null)
            {
                return error;
            }
            // Request checks the error attribute only on transaction answers, so a refused connect
            // is caught here.
            if (response.HasAttribute("error"))
            {
                return response.GetAttribute("error");
            }
            _CommunicationReference = response.GetAttribute("communicationReference");
            return null;
        }

        /// <summary>
        /// Sends one request under a new invoke id and waits for the frame's answer to it.
        /// Returns the answer element, or null (error says why) when the frame refused the request,
        /// did not answer in time or answered with an error.
        /// </summary>
        private XmlElement Request(Func<string, bool> send, string responseName, out string error)
        {
            string invokeId = Guid.NewGuid().ToString();
            PendingRequest pending = new PendingRequest();
            lock (_Pending)
            {
                // Registered before sending, so an answer that arrives while send is still running
                // is found.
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
                    error = "No answer from the FDT frame";
                    return null;
                }
            }
            finally
            {
                // Removed in every case, so an answer arriving after a timeout or a refusal finds
                // no entry and is dropped.
                lock (_Pending)
                {
                    _Pending.Remove(invokeId);
                }
            }

            XmlDocument document = new XmlDocument();
            document.LoadXml(pending.Response);
            // Takes the first element of the expected name anywhere in the answer. When there is
            // none, the index gives null.
            XmlElement element = document.GetElementsByTagName(responseName)[0] as XmlElement;
            if (element == null)
            {
                error = "Unexpected answer from the FDT frame";
                return null;
            }
            if (responseName == "TransactionResponse" && element.HasAttribute("error"))
            {
                error = element.GetAttribute("error");
                return null;
            }
            error = null;
            return element;
        }

        /// <summary>
        /// An answer with an unknown invoke id, such as one that has already timed out, is ignored.
        /// </summary>
        private void Answer(string invokeId, string response)
        {
            PendingRequest pending;
            lock (_Pending)
            {
                _Pending.TryGetValue(invokeId, out pending);
            }
            if (pending != null)
            {
                // Response is set before the event is signalled, so the waiting Request can read
                // it once WaitOne returns.
                pending.Response = response;
                pending.Answered.Set();
            }
        }

        private static string ToHex(byte[] data)
        {
            // BitConverter gives "0A-FF", and the dashes become spaces. Null data gives an empty
            // string.
            return BitConverter.ToString(data ?? new byte[0]).Replace('-', ' ');
        }

        private static byte[] FromHex(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new byte[0];
            }
            // Runs of spaces give empty parts, which are dropped, so "0A  FF" gives 10 and 255. A
            // part that is not hex throws.
            string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] bytes = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                bytes[i] = Convert.ToByte(parts[i], 16);
            }
            return bytes;
        }

        #region IFdtCommunicationEvents

        public void OnAbort(string communicationReference)
        {
            // Only an abort of the current reference disconnects, and an abort for an older
            // reference is ignored.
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

        /// <summary>
        /// One waiting request: its event is set once the frame's answer has been stored.
        /// </summary>
        private sealed class PendingRequest
        {
            public readonly ManualResetEvent Answered = new ManualResetEvent(false);

            public string Response;
        }
    }
}
