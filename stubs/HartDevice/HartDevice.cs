// Stands in for a HART field device (a flow/density transmitter) on a HART loop. It answers every
// master frame addressed to it (short polling address or long unique address) from a plain store
// of its variables and keeps what is written: command 0 reports its identity from its settings;
// every other command follows the request/reply layout of the HART command configuration XML.
// A test can make a command answer with a given response code (e.g. 7, write protected). A write that
// sets an application flag whose bit its FeatureKeyCode lacks is refused (16, access restricted).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace StandIns.Hart
{
    public sealed class HartDevice : IDisposable
    {
        private const byte TooFewDataBytes = 5;
        private const byte AccessRestricted = 16;
        private const byte CommandNotImplemented = 64;

        // Application flags and their FeatureKeyCode bits: 8 petroleum measurement (API), 16 concentration (ED).
        private static readonly Dictionary<string, uint> LicensedFlags = new Dictionary<string, uint> { { "PetroleumMeasurementFeature_Hart", 8u }, { "ConcentrationMeasurementFeature_Hart", 16u } };

        private readonly object _Lock = new object();
        private readonly HartDeviceSettings _Settings;
        private readonly List<HartCommandLayout> _Layouts;
        private readonly Dictionary<string, byte[]> _Store = new Dictionary<string, byte[]>();
        private readonly Dictionary<int, byte> _ResponseCodes = new Dictionary<int, byte>();
        private readonly List<HartLine> _Lines = new List<HartLine>();
        private volatile bool _Running = true;

        public HartDevice(HartDeviceSettings settings)
        {
            _Settings = settings;
            _Layouts = settings.CommandConfigPath != null ? HartCommandLayout.Load(settings.CommandConfigPath) : new List<HartCommandLayout>();
            foreach (var variable in settings.Variables)
            {
                SetVariable(variable.Key, variable.Value);
            }
        }

        public HartDeviceSettings Settings
        {
            get { return _Settings; }
        }

        /// <summary>
        /// Field device status, sent as the second status byte of every reply.
        /// </summary>
        public byte DeviceStatus { get; set; }

        /// <summary>
        /// Number of frames the device has answered.
        /// </summary>
        public int Transactions { get; private set; }

        public void SetResponseCode(int command, byte responseCode)
        {
            lock (_Lock) _ResponseCodes[command] = responseCode;
        }

        public void ClearResponseCode(int command)
        {
            lock (_Lock) _ResponseCodes.Remove(command);
        }

        /// <summary>
        /// Stores a variable in the device's own encoding (data type and length from the layouts).
        /// selectors gives the index values of a variable named in IndexedBy.
        /// </summary>
        public void SetVariable(string name, object value, IDictionary<string, object> selectors = null)
        {
            HartField field = FindField(name);
            lock (_Lock)
            {
                _Store[Key(name, selectors)] = HartValueCodec.Encode(value, field.DataType, field.Length);
            }
        }

        public object GetVariable(string name, IDictionary<string, object> selectors = null)
        {
            HartField field = FindField(name);
            lock (_Lock)
            {
                return HartValueCodec.Decode(Stored(Key(name, selectors), field.Length), field.DataType);
            }
        }

        /// <summary>
        /// Opens a line to the device and returns the master's end. The device serves the other
        /// end on its own thread until it is disposed.
        /// </summary>
        public Stream Connect()
        {
            HartLine masterEnd, deviceEnd;
            HartLine.Create(out masterEnd, out deviceEnd);
            deviceEnd.ReadTimeout = 200;
            lock (_Lines) _Lines.Add(deviceEnd);
            var thread = new Thread(() => Serve(deviceEnd)) { IsBackground = true, Name = "HartDevice" };
            thread.Start();
            return masterEnd;
        }

        /// <summary>
        /// Answers one master frame (preambles optional). Returns the whole reply frame, or null when
        /// the frame is not for this device or arrived damaged (a device stays silent then).
        /// </summary>
        public byte[] Process(byte[] frameBytes)
        {
            HartWireFrame request;
            int consumed;
            if (!HartWire.TryRead(frameBytes, 0, frameBytes.Length, out request, out consumed))
            {
                return null;
            }
            return Answer(request);
        }

        private byte[] Answer(HartWireFrame request)
        {
            if (!request.CheckByteOk || request.FrameKind != HartWire.MasterToSlave || !IsAddressedToMe(request))
            {
                return null;
            }

            int number = request.Command;
            byte[] data = request.Data;
            byte[] prefix = new byte[0];
            if (number == 31 && data.Length >= 2)
            {
                // Extended command: the 16-bit number leads the data of request and reply.
                number = (data[0] << 8) | data[1];
                prefix = new[] { data[0], data[1] };
                data = data.Skip(2).ToArray();
            }

            byte responseCode;
            byte[] replyData;
            lock (_Lock)
            {
                Transactions++;
                if (_ResponseCodes.TryGetValue(number, out responseCode))
                {
                    replyData = new byte[0];
                }
                else if (number == 0)
                {
                    replyData = Identity();
                }
                else
                {
                    replyData = Execute(number, data, out responseCode);
                }
            }
            if (replyData.Length > 0)
            {
                replyData = prefix.Concat(replyData).ToArray();
            }

            byte[] address = (byte[])request.Address.Clone();
            address[0] &= 0xBF; // burst mode bit off, master bit echoed
            byte[] body = new[] { responseCode, DeviceStatus }.Concat(replyData).ToArray();
            return HartWire.Build((byte)(HartWire.SlaveToMaster | (request.Delimiter & HartWire.LongAddressFlag)), address, request.Command, body, _Settings.ReplyPreambles);
        }

        private bool IsAddressedToMe(HartWireFrame request)
        {
            byte[] a = request.Address;
            if (!request.IsLongAddress)
            {
                return (a[0] & 0x3F) == _Settings.PollingAddress;
            }
            return (a[0] & 0x3F) == (_Settings.ManufacturerId & 0x3F)
                && a[1] == _Settings.DeviceType
                && ((a[2] << 16) | (a[3] << 8) | a[4]) == (_Settings.DeviceId & 0xFFFFFF);
        }

        private byte[] Identity()
        {
            int id = _Settings.DeviceId;
            return new byte[]
            {
                254, _Settings.ManufacturerId, _Settings.DeviceType, _Settings.MinimumPreambles,
                _Settings.UniversalRevision, _Settings.DeviceRevision, _Settings.SoftwareRevision,
                (byte)(_Settings.HardwareRevision << 3), 0,
                (byte)(id >> 16), (byte)(id >> 8), (byte)id
            };
        }

        private byte[] Execute(int number, byte[] data, out byte responseCode)
        {
            responseCode = 0;
            var candidates = _Layouts.Where(l => l.Number == number).ToList();
            if (candidates.Count == 0)
            {
                responseCode = CommandNotImplemented;
                return new byte[0];
            }
            HartCommandLayout layout = candidates.FirstOrDefault(l => l.RequestLength == data.Length) ?? candidates[0];
            if (data.Length < layout.RequestLength)
            {
                responseCode = TooFewDataBytes;
                return new byte[0];
            }

            var request = new Dictionary<string, byte[]>();
            int offset = 0;
            foreach (var field in layout.Request)
            {
                request[field.Name] = data.Skip(offset).Take(field.Length).ToArray();
                offset += field.Length;
            }

            if (layout.Writes && layout.Request.Any(f => Unlicensed(f.Name, request[f.Name])))
            {
                responseCode = AccessRestricted;
                return new byte[0];
            }
            if (layout.Writes)
            {
                // Values are stored first (selectors last, so an index and its value written together
                // land in the slot of the new index), then the reply reports what the device holds.
                foreach (var field in layout.Request.Where(f => !IsSelector(f.Name)))
                {
                    _Store[Key(field.Name, request)] = request[field.Name];
                }
                foreach (var field in layout.Request.Where(f => IsSelector(f.Name)))
                {
                    _Store[field.Name] = request[field.Name];
                }
            }

            var reply = new List<byte>();
            foreach (var field in layout.Reply)
            {
                byte[] value = !layout.Writes && request.ContainsKey(field.Name)
                    ? request[field.Name]
                    : Stored(Key(field.Name, request), field.Length);
                reply.AddRange(Fit(value, field.Length));
            }
            return reply.ToArray();
        }

        private bool Unlicensed(string name, byte[] value)
        {
            uint bit;
            return LicensedFlags.TryGetValue(name, out bit) && value.Any(b => b != 0)
                && (Convert.ToUInt32(HartValueCodec.Decode(Stored("FeatureKeyCode", 4), "UInt32")) & bit) == 0;
        }

        private bool IsSelector(string name)
        {
            return _Settings.IndexedBy.Values.Any(selectors => selectors.Contains(name));
        }

        private string Key(string name, IDictionary<string, byte[]> request)
        {
            string[] selectors;
            if (!_Settings.IndexedBy.TryGetValue(name, out selectors))
            {
                return name;
            }
            var parts = selectors.Select(s =>
            {
                byte[] value;
                if (!request.TryGetValue(s, out value)) value = Stored(s, FindField(s).Length);
                return BitConverter.ToString(value);
            });
            return name + "[" + string.Join(",", parts) + "]";
        }

        private string Key(string name, IDictionary<string, object> selectors)
        {
            var encoded = new Dictionary<string, byte[]>();
            if (selectors != null)
            {
                foreach (var selector in selectors)
                {
                    HartField field = FindField(selector.Key);
                    encoded[selector.Key] = HartValueCodec.Encode(selector.Value, field.DataType, field.Length);
                }
            }
            return Key(name, encoded);
        }

        private byte[] Stored(string key, int length)
        {
            byte[] value;
            return _Store.TryGetValue(key, out value) ? Fit(value, length) : new byte[length];
        }

        private static byte[] Fit(byte[] value, int length)
        {
            var fitted = new byte[length];
            Array.Copy(value, fitted, Math.Min(length, value.Length));
            return fitted;
        }

        private HartField FindField(string name)
        {
            foreach (var layout in _Layouts)
            {
                var field = layout.Request.Concat(layout.Reply).FirstOrDefault(f => f.Name == name);
                if (field != null) return field;
            }
            throw new ArgumentException("No command of the device carries the variable " + name, "name");
        }

        private void Serve(HartLine line)
        {
            var buffer = new byte[1024];
            int count = 0;
            while (_Running)
            {
                int read;
                try
                {
                    read = line.Read(buffer, count, buffer.Length - count);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                if (read == 0) break;
                count += read;

                HartWireFrame frame;
                int consumed;
                while (HartWire.TryRead(buffer, 0, count, out frame, out consumed) || consumed > 0)
                {
                    Array.Copy(buffer, consumed, buffer, 0, count - consumed);
                    count -= consumed;
                    if (frame == null) break;
                    byte[] reply = Answer(frame);
                    if (reply != null) line.Write(reply, 0, reply.Length);
                }
                if (count == buffer.Length) count = 0;
            }
        }

        public void Dispose()
        {
            _Running = false;
            lock (_Lines)
            {
                foreach (var line in _Lines) line.Dispose();
                _Lines.Clear();
            }
        }
    }
}
