/*
 * Shared state for Modbus channels: a receive buffer with three cursors, frame parsing state, a
 * timeout, a current request guarded by a lock, and a callback raised when the channel is
 * released. ReleaseChannel releases the base channel, invokes MasterClosing, then blocks until
 * IsRunning becomes false. Whatever runs the master must therefore clear IsRunning once it has
 * stopped. Reset returns the cursors to zero and clears the buffer.
 */
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.DataAccess;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System.Threading;

namespace SOLRELIO.Modbus
{
    public abstract class ModbusChannelBase : ChannelBase
    {
        protected static readonly int MaxBuffSize = 10024;

        public delegate void MasterClosingDelegate(IChannel channel);

        protected MasterClosingDelegate _MasterClosing = null;

        protected HiPerfTimer _Timer = new HiPerfTimer();
        protected int _TimeoutPeriod = 1000;

        protected byte[] _DataBuffer = new byte[MaxBuffSize];

        protected StatusCode _ErrorCode = StatusCode.None;

        protected bool _IsRunning = false;
        protected bool _ThreadStarted = false;

        protected IEnumerator<ModbusFrameState> _FrameEnum = null;
        protected ModbusMasterRequestState _SendState = ModbusMasterRequestState.None;

        protected int _FrameStart = 0;                      //Begining of a received frame.
        protected int _CurrentPosition = 0;                 //End of bytes received from serial port.
        protected int _ProcessCursorPosition = 0;           //Beginning of bytes to process.

        protected int _TransmissionMode = ModbusTransmissionMode.Rtu;

        protected ModbusFrameState _FrameState;
        protected ModbusFrame _ResponseFrame;        

        /// <summary>
        /// Created in both constructors; the lock guards only reading and replacing the request
        /// reference, not use of the request.
        /// </summary>
        private object _CurrentRequestLock;
        private IChannelQuery _CurrentRequest;

        protected IChannelQuery CurrentRequest
        {
            get
            {
                lock (_CurrentRequestLock)
                {
                    return _CurrentRequest;
                }
            }
            set 
            {
                lock (_CurrentRequestLock)
                {
                    _CurrentRequest = value;
                } 
            }
        }

        public MasterClosingDelegate MasterClosing
        {
            get { return _MasterClosing; }
            set { _MasterClosing = value; }
        }

        public bool StopMaster
        {
            get { return _StopMaster; }
            set { _StopMaster = value; }
        }

        protected bool IsRunning
        {
            get { return _IsRunning; }
            set { _IsRunning = value; }
        }

        public ModbusChannelBase(ILogger logger)
            : base(logger)
        {
            _CurrentRequestLock = new object();
        }

        public ModbusChannelBase(NamedProperties connectionProperties, ILogger logger)
            : base(connectionProperties, logger)
        {
            _CurrentRequestLock = new object();
        }

        public override void ReleaseChannel(SOLRELIO.Network.IDataSource dataSource)
        {
            base.ReleaseChannel(dataSource);

            // The callback receives this channel and runs before the wait below.
            if (_MasterClosing != null)
            {
                _MasterClosing(this);
            }

            //wait for master closed
            while (IsRunning) Thread.Sleep(10);
        }

        /// <summary>
        /// Sets all three cursors to zero and then zeroes every byte of the buffer, so stale bytes
        /// from an earlier frame cannot be mistaken for new data.
        /// </summary>
        protected void Reset()
        {
            _CurrentPosition = 0;
            _ProcessCursorPosition = 0;
            _FrameStart = 0;

            for (int index = 0; index < _DataBuffer.Length; index++)
                _DataBuffer[index] = 0;
        }
    }
}
