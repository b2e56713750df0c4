// Stands in for the wire between a HART master's serial port (Bell 202 modem or RS-485) and the
// device: two byte streams joined back to back in memory. Reads block until bytes arrive and throw
// TimeoutException after ReadTimeout milliseconds, as a serial port does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace StandIns.Hart
{
    public sealed class HartLine : Stream
    {
        private readonly Queue<byte> _Incoming;
        private readonly Queue<byte> _Outgoing;
        private readonly HartLine[] _Peer = new HartLine[1];
        private volatile bool _Closed;

        private HartLine(Queue<byte> incoming, Queue<byte> outgoing)
        {
            _Incoming = incoming;
            _Outgoing = outgoing;
            ReadTimeout = Timeout.Infinite;
        }

        /// <summary>
        /// Creates the two ends of one line: what one end writes, the other reads.
        /// </summary>
        public static void Create(out HartLine masterEnd, out HartLine deviceEnd)
        {
            var toDevice = new Queue<byte>();
            var toMaster = new Queue<byte>();
            masterEnd = new HartLine(toMaster, toDevice);
            deviceEnd = new HartLine(toDevice, toMaster);
            masterEnd._Peer[0] = deviceEnd;
            deviceEnd._Peer[0] = masterEnd;
        }

        public override int ReadTimeout { get; set; }

        public override bool CanTimeout
        {
            get { return true; }
        }

        /// <summary>
        /// Bytes written on the other end can be read at once, without the transmission time a real
        /// serial line takes.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            DateTime deadline = ReadTimeout == Timeout.Infinite ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(ReadTimeout);
            lock (_Incoming)
            {
                while (_Incoming.Count == 0)
                {
                    // When either end is closed, an empty queue returns 0 instead of waiting out
                    // ReadTimeout. A serial port has no such end of stream: it keeps waiting, and
                    // it throws InvalidOperationException once it is closed.
                    if (_Closed || _Peer[0]._Closed) return 0;
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException("The operation has timed out.");
                    Monitor.Wait(_Incoming, left > TimeSpan.FromMilliseconds(100) ? TimeSpan.FromMilliseconds(100) : left);
                }
                int read = 0;
                while (read < count && _Incoming.Count > 0)
                {
                    buffer[offset + read++] = _Incoming.Dequeue();
                }
                return read;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // A closed end throws IOException here, where SerialPort throws
            // InvalidOperationException.
            if (_Closed) throw new IOException("The line is closed.");
            lock (_Outgoing)
            {
                for (int i = 0; i < count; i++) _Outgoing.Enqueue(buffer[offset + i]);
                Monitor.PulseAll(_Outgoing);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _Closed = true;
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
