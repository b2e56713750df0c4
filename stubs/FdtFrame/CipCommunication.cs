// Stands in for the FDT frame's EtherNet/IP communication (the IFdtCommunication a frame hands a DTM in
// IDtm.SetCommunication), with an EtherNet/IP (CIP) device stand-in at the other end. Each transaction
// carries one CIP request frame as hex bytes; the frame hands it to the device and answers on the sink
// under the same invoke id, from another thread as a frame does. A device that gives no answer gets no
// response (the DTM's channel times out).
// Documents (root FDT, data as hex bytes separated by spaces):
//   ConnectRequest(sink, invokeId, protocolId, <FDT><ConnectRequest/></FDT>)
//     -> sink.OnConnectResponse(invokeId, <FDT><ConnectResponse communicationReference="..."/></FDT>)
//   TransactionRequest(reference, invokeId, <FDT><TransactionRequest data="..."/></FDT>)
//     -> sink.OnTransactionResponse(invokeId, <FDT><TransactionResponse data="..."/></FDT>)
//   DisconnectRequest(reference, invokeId)
//     -> sink.OnDisconnectResponse(invokeId, <FDT><DisconnectResponse/></FDT>)
// A request naming an unknown communication reference, or without readable data, is refused (false).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Jigfdt.Fdt100;
using StandIns.Cip;

namespace StandIns.FdtFrame
{
    public sealed class CipCommunication : IFdtCommunication
    {
        private readonly object _Lock = new object();
        private readonly CipDevice _Device;
        private readonly Dictionary<string, IFdtCommunicationEvents> _Connections = new Dictionary<string, IFdtCommunicationEvents>();
        private int _NextReference;

        public CipCommunication(CipDevice device)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            _Device = device;
        }

        public bool ConnectRequest(IFdtCommunicationEvents communicationEventSink, string invokeId, string protocolId, string fdtXmlDocument)
        {
            if (communicationEventSink == null)
                return false;
            string reference;
            lock (_Lock)
            {
                reference = "CIP" + (++_NextReference);
                _Connections[reference] = communicationEventSink;
            }
            string response = Document(new XElement("ConnectResponse", new XAttribute("communicationReference", reference)));
            Answer(() => communicationEventSink.OnConnectResponse(invokeId, response));
            return true;
        }

        public bool DisconnectRequest(string communicationReference, string invokeId)
        {
            IFdtCommunicationEvents sink;
            lock (_Lock)
            {
                if (communicationReference == null || !_Connections.TryGetValue(communicationReference, out sink))
                    return false;
                _Connections.Remove(communicationReference);
            }
            string response = Document(new XElement("DisconnectResponse"));
            Answer(() => sink.OnDisconnectResponse(invokeId, response));
            return true;
        }

        public bool TransactionRequest(string communicationReference, string invokeId, string xmlDocument)
        {
            IFdtCommunicationEvents sink;
            lock (_Lock)
            {
                if (communicationReference == null || !_Connections.TryGetValue(communicationReference, out sink))
                    return false;
            }

            byte[] request = ReadData(xmlDocument);
            if (request == null)
                return false;

            Answer(() =>
            {
                byte[] reply = _Device.Process(request);
                if (reply != null)
                    sink.OnTransactionResponse(invokeId, Document(new XElement("TransactionResponse", new XAttribute("data", ToHex(reply)))));
            });
            return true;
        }

        private static void Answer(Action answer)
        {
            ThreadPool.QueueUserWorkItem(state => answer());
        }

        private static string Document(XElement response)
        {
            return new XElement("FDT", response).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The bytes of the TransactionRequest's data, or null when there are none.</summary>
        private static byte[] ReadData(string xmlDocument)
        {
            try
            {
                XElement transaction = XElement.Parse(xmlDocument).Element("TransactionRequest");
                XAttribute data = (transaction == null) ? null : transaction.Attribute("data");
                if (data == null)
                    return null;
                string[] parts = data.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var bytes = new byte[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                    bytes[i] = Convert.ToByte(parts[i], 16);
                return bytes.Length > 0 ? bytes : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ToHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace('-', ' ');
        }
    }
}
