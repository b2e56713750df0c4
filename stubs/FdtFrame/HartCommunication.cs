// Stands in for the FDT frame's HART communication (the channel the frame hands a HART DTM in
// IDtm.SetCommunication): it passes each transaction of the DTM to the HART device stand-in as a
// HART frame and answers through the DTM's IFdtCommunicationEvents sink, on a worker thread as a
// frame does. On connect it reads command 0 at the requested short address and addresses the
// device by its long (unique) address from then on.
// Documents (root FDT): ConnectRequest shortAddress primaryMaster -> ConnectResponse
// communicationReference | error; TransactionRequest commandNumber data (hex) -> TransactionResponse
// commandNumber responseCode deviceStatus data | error; DisconnectRequest -> DisconnectResponse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using Jigfdt.Fdt100;
using StandIns.Hart;

namespace StandIns.FdtFrame
{
    /// <summary>
    /// Connections are kept in a lock-guarded map under a fresh GUID reference, which is created
    /// only after the command 0 reply arrives on the worker thread. Each request method returns
    /// true once its work is queued, and the result reaches the caller only through the sink. A
    /// reference that is unknown, or already disconnected, makes a transaction or disconnect return
    /// false with no callback. Frames go straight to HartDevice.Process in-process, not over the
    /// line that HartDevice.Connect opens.
    /// </summary>
    public sealed class HartCommunication : IFdtCommunication
    {
        private const int Preambles = 5;

        private readonly HartDevice _Device;
        private readonly Dictionary<string, Connection> _Connections = new Dictionary<string, Connection>();

        public HartCommunication(HartDevice device)
        {
            _Device = device;
        }

        public bool ConnectRequest(IFdtCommunicationEvents communicationEventSink, string invokeId, string protocolId, string fdtXmlDocument)
        {
            if (communicationEventSink == null || protocolId != "HART")
            {
                return false;
            }
            XmlElement request = Parse(fdtXmlDocument, "ConnectRequest");
            if (request == null)
            {
                return false;
            }

            var connection = new Connection
            {
                Sink = communicationEventSink,
                PrimaryMaster = request.GetAttribute("primaryMaster") == "true"
            };
            int shortAddress = request.HasAttribute("shortAddress") ? Convert.ToInt32(request.GetAttribute("shortAddress"), CultureInfo.InvariantCulture) : 0;

            ThreadPool.QueueUserWorkItem(state =>
            {
                byte[] identity = Exchange(HartWire.MasterToSlave, HartWire.ShortAddress(shortAddress, connection.PrimaryMaster), 0, new byte[0]);
                if (identity == null || identity.Length < 14 || identity[0] != 0)
                {
                    communicationEventSink.OnConnectResponse(invokeId, "<FDT><ConnectResponse error=\"No HART device at address " + shortAddress + "\"/></FDT>");
                    return;
                }
                connection.Address = HartWire.LongAddress(identity[3], identity[4], (identity[11] << 16) | (identity[12] << 8) | identity[13], connection.PrimaryMaster);
                string reference = Guid.NewGuid().ToString();
                lock (_Connections) _Connections[reference] = connection;
                communicationEventSink.OnConnectResponse(invokeId, "<FDT><ConnectResponse communicationReference=\"" + reference + "\"/></FDT>");
            });
            return true;
        }

        public bool DisconnectRequest(string communicationReference, string invokeId)
        {
            Connection connection;
            lock (_Connections)
            {
                if (!_Connections.TryGetValue(communicationReference ?? string.Empty, out connection)) return false;
                _Connections.Remove(communicationReference);
            }
            ThreadPool.QueueUserWorkItem(state => connection.Sink.OnDisconnectResponse(invokeId, "<FDT><DisconnectResponse/></FDT>"));
            return true;
        }

        public bool TransactionRequest(string communicationReference, string invokeId, string xmlDocument)
        {
            Connection connection;
            lock (_Connections)
            {
                if (!_Connections.TryGetValue(communicationReference ?? string.Empty, out connection)) return false;
            }
            XmlElement request = Parse(xmlDocument, "TransactionRequest");
            if (request == null)
            {
                return false;
            }
            byte command = Convert.ToByte(request.GetAttribute("commandNumber"), CultureInfo.InvariantCulture);
            byte[] data = request.GetAttribute("data").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                 .Select(b => Convert.ToByte(b, 16)).ToArray();

            ThreadPool.QueueUserWorkItem(state =>
            {
                byte[] reply = Exchange((byte)(HartWire.MasterToSlave | HartWire.LongAddressFlag), connection.Address, command, data);
                string response = reply == null || reply.Length < 2
                    ? "<FDT><TransactionResponse commandNumber=\"" + command + "\" error=\"No response from the HART device\"/></FDT>"
                    : string.Format(CultureInfo.InvariantCulture,
                        "<FDT><TransactionResponse commandNumber=\"{0}\" responseCode=\"{1}\" deviceStatus=\"{2}\" data=\"{3}\"/></FDT>",
                        command, reply[0], reply[1], reply.Length > 2 ? BitConverter.ToString(reply, 2).Replace('-', ' ') : string.Empty);
                connection.Sink.OnTransactionResponse(invokeId, response);
            });
            return true;
        }

        /// <summary>
        /// One frame to the device and its reply's data (status bytes first), or null when it did
        /// not answer or the reply was damaged.
        /// </summary>
        private byte[] Exchange(byte delimiter, byte[] address, byte command, byte[] data)
        {
            byte[] reply = _Device.Process(HartWire.Build(delimiter, address, command, data, Preambles));
            HartWireFrame frame;
            int consumed;
            if (reply == null || !HartWire.TryRead(reply, 0, reply.Length, out frame, out consumed) || !frame.CheckByteOk)
            {
                return null;
            }
            return frame.Data;
        }

        private static XmlElement Parse(string document, string elementName)
        {
            try
            {
                var xml = new XmlDocument();
                xml.LoadXml(document);
                return xml.GetElementsByTagName(elementName)[0] as XmlElement;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private sealed class Connection
        {
            public IFdtCommunicationEvents Sink;
            public bool PrimaryMaster;
            public byte[] Address;
        }
    }
}
