/*
 * Runs a Modbus master over a serial port in a polling loop: Connect configures and opens the
 * port, then Run moves each queued request through the states None, Ready, Send, Receive, Retry
 * and Completed. Send drains stale input, writes the query and records it. Receive appends
 * incoming bytes to _DataBuffer at _CurrentPosition and lets the derived ProcessIncomingData
 * advance _ProcessCursorPosition and _FrameState until a frame is complete or broken. Respond
 * copies the parsed frame and the status into the request's AsyncQueryResult, and each attempt is
 * logged as one IOBuffer traffic entry. Shutdown, which Run also calls on exit, stops the loop and
 * closes the port.
 */
using System;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.DataAccess;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Modbus master on a serial port (the part's own ModbusSerialPort, Win32 calls): sends one
    /// query at a time, reads the reply into the receive buffer and leaves the framing (RTU) to the
    /// derived channel's ProcessIncomingData. Same states as the TCP master: Send, Receive until the
    /// frame is complete or the timeout, Retry up to the context's NumberOfRetry, Completed.
    /// </summary>
    public abstract class ModbusSerialChannelMaster : ModbusChannelBase
    {
        /// <summary>
        /// Set only by Connect, after every setting has been applied; Run, Send, ReadAvailableData
        /// and Shutdown all go through it.
        /// </summary>
        protected ISerialPort _SerialPort;

        public ModbusSerialChannelMaster(NamedProperties connectionProperties, ILogger logger)
            : base(connectionProperties, logger)
        {
        }

        public ModbusSerialChannelMaster(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Opens the port named by PORT and sets BAUDRATE, PARITY (0 none, 1 odd, 2 even) and
        /// STOP_BITS (1 or 2) with 8 data bits, then starts the master.
        /// </summary>
        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            // Starts as Good and is replaced only when opening or configuring the port throws, so
            // Connect returns either Good or 5101.
            diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Good };
            try
            {
                var port = new ModbusSerialPort(_ConnectionProperties.GetFailSafeString("PORT"));
                port.BeginCommStateUpdate();
                // BAUDRATE and PARITY are parsed with Convert, so a non-numeric value throws and
                // ends in the catch with 5101; PARITY 2 gives Parity 2 with ParityCheck true, and
                // PARITY 0 turns the check off.
                port.BaudRate = Convert.ToUInt32(_ConnectionProperties.GetFailSafeString("BAUDRATE"));
                port.ByteSize = 8;
                port.Parity = Convert.ToByte(_ConnectionProperties.GetFailSafeString("PARITY"));
                port.ParityCheck = port.Parity != 0;
                // Only the exact text "2" selects 2; "1" or any other value gives 0.
                port.StopBits = (byte)(_ConnectionProperties.GetFailSafeString("STOP_BITS") == "2" ? 2 : 0);
                port.Binary = true;
                port.CompleteCommStateUpdate();
                // The port is stored only after every setting succeeds, and Startup runs only
                // after that, so a failed Connect leaves _SerialPort unchanged and does not call
                // Startup.
                _SerialPort = port;
                Startup();
            }
            catch (Exception ex)
            {
                _Log.Exception("ModbusSerialChannelMaster::Connect: Could not open " + _ConnectionProperties.GetFailSafeString("PORT"), ex);
                // 5101 is the same code Run uses for serial I/O errors, and PropertyString carries
                // the connection properties that were used.
                diagnosticInfo = new DiagnosticInfo(new StatusCode(5101), Namespace.Connection, SerialPortErrors.SerialPortNotOpen, ex.Message);
                diagnosticInfo.PropertyString = _ConnectionProperties.ToString();
            }
            return diagnosticInfo.StatusCode;
        }

        /// <summary>
        /// Parses the bytes received so far, one field a call.
        /// </summary>
        protected abstract FrameProcessStatus ProcessIncomingData();

        /// <summary>
        /// True when reqBytes unread bytes lie between the parse cursor and the end of the data.
        /// </summary>
        protected bool HasRequiredData(int reqBytes)
        {
            // Example: with _CurrentPosition 10 and _ProcessCursorPosition 7, reqBytes 3 gives 10
            // - 10 = 0 and true, while reqBytes 4 gives -1 and false.
            return _CurrentPosition - (_ProcessCursorPosition + reqBytes) >= 0;
        }

        /// <summary>
        /// Each pass handles one state and the loop repeats while StopMaster is false; only an idle
        /// Receive sleeps, for 5 ms, so waiting for bytes does not spin.
        /// </summary>
        protected override void Run()
        {
            try
            {
                _IsRunning = true;
                FrameProcessStatus status = FrameProcessStatus.None;
                while (StopMaster == false)
                {
                    switch (_SendState)
                    {
                        case ModbusMasterRequestState.None:
                            // Clearing _ErrorCode here makes every request start at status 0,
                            // whatever the previous request ended with.
                            _SendState = ModbusMasterRequestState.Ready;
                            _ErrorCode = (StatusCode)0;
                            break;

                        case ModbusMasterRequestState.Ready:
                            CurrentRequest = GetNextRequest();
                            _SendState = ModbusMasterRequestState.Send;
                            break;

                        case ModbusMasterRequestState.Send:
                            try
                            {
                                // A fresh IOBuffer per attempt, so every send and its reply,
                                // retries included, form their own traffic entry.
                                _CurrTrafficData = new IOBuffer();
                                Send();
                                _ResponseFrame = new ModbusFrame();
                                // The timer starts after Send returns, so the request's Delay,
                                // slept inside Send, does not count against _TimeoutPeriod.
                                _Timer.Start(_TimeoutPeriod);
                                _SendState = ModbusMasterRequestState.Receive;
                            }
                            catch (Exception)
                            {
                                // A write failure goes straight to Completed with 5101 and is not
                                // retried; Respond keeps this DiagnosticInfo because it replaces
                                // it only for 5106.
                                AsyncQueryResult query = CurrentRequest.AsyncResult as AsyncQueryResult;
                                query.Response.DiagnosticInfo = new DiagnosticInfo(5101, "Error while writing to serial port");
                                _ErrorCode = (StatusCode)5101;
                                _SendState = ModbusMasterRequestState.Completed;
                            }
                            break;

                        case ModbusMasterRequestState.Receive:
                            // Expiry is checked before reading, so bytes arriving after the
                            // timeout stay queued until Send drains them on the next attempt.
                            if (_Timer.IsExpired)
                            {
                                _SendState = ModbusMasterRequestState.Retry;
                                break;
                            }
                            try
                            {
                                if (_SerialPort.ReadBufferQueueLength() > 0)
                                {
                                    _CurrentPosition += ReadAvailableData();
                                    do
                                    {
                                        // More means the parser advanced and can go on with bytes
                                        // already read; the loop stops on NotEnoughData, Completed
                                        // or Error.
                                        status = ProcessIncomingData();
                                    } while (status == FrameProcessStatus.More);

                                    // A full buffer can take no more bytes, because
                                    // ReadAvailableData then reads nothing, so a frame still
                                    // incomplete at that point is turned into an error and
                                    // retried; otherwise NotEnoughData keeps the state at Receive
                                    // until more bytes arrive or the timer runs out.
                                    if (status == FrameProcessStatus.NotEnoughData && _CurrentPosition >= _DataBuffer.Length)
                                        status = FrameProcessStatus.Error;
                                    if (status == FrameProcessStatus.Completed)
                                        _SendState = ModbusMasterRequestState.Completed;
                                    if (status == FrameProcessStatus.Error)
                                        _SendState = ModbusMasterRequestState.Retry;
                                }
                                else
                                {
                                    Thread.Sleep(5);
                                }
                            }
                            catch (Exception ex)
                            {
                                _Log.Exception("Error while reading from serial port ", ex);
                                // A read exception ends the request with 5101, without a retry.
                                _ErrorCode = (StatusCode)5101;
                                _SendState = ModbusMasterRequestState.Completed;
                            }
                            break;

                        case ModbusMasterRequestState.Retry:
                            AsyncQueryResult queryResult = CurrentRequest.AsyncResult as AsyncQueryResult;
                            // Example: with NumberOfRetry 2 the query is sent up to three times;
                            // after the third failure RetryCount is 2 and the request completes
                            // with 5106.
                            if (queryResult.RetryCount < CurrentRequest.Context.NumberOfRetry)
                            {
                                // The failed attempt's bytes are logged as invalid before the next
                                // Send replaces _CurrTrafficData.
                                SetIOBufferResponse(false);
                                queryResult.RetryCount++;
                                _ErrorCode = (StatusCode)0;
                                Thread.Sleep(CurrentRequest.RetryDelay);
                                _SendState = ModbusMasterRequestState.Send;
                            }
                            else
                            {
                                _ErrorCode = (StatusCode)5106;
                                _SendState = ModbusMasterRequestState.Completed;
                            }
                            break;

                        case ModbusMasterRequestState.Completed:
                            // Completed always logs the response with isValid true, whether the
                            // request succeeded or ended with 5101 or 5106; only the Retry path
                            // passes false.
                            SetIOBufferResponse(true);
                            Respond();
                            // Returning to None lets the next pass clear the error code before the
                            // next request is fetched.
                            _SendState = ModbusMasterRequestState.None;
                            break;
                    }
                }
                _Log.Info(string.Format("ModbusSerialChannelMaster::Run: Modbus Channel on {0} is Closed ", _SerialPort.FileName));
            }
            catch (Exception ex)
            {
                // An exception outside the per-state handlers ends the loop; the lines after the
                // catch still clear _IsRunning and call Shutdown so the port is closed.
                _Log.Exception("Exception Captured", ex);
            }
            _IsRunning = false;

            Shutdown();
        }

        private int ReadAvailableData()
        {
            // Reads no more than the free space in _DataBuffer: with a 256-byte buffer,
            // _CurrentPosition 250 and 10 bytes queued, it reads 6 and leaves 4 in the port queue.
            int count = Math.Min(_SerialPort.ReadBufferQueueLength(), _DataBuffer.Length - _CurrentPosition);
            if (count <= 0)
                return 0;
            return _SerialPort.Read(_DataBuffer, _CurrentPosition, count);
        }

        /// <summary>
        /// Writes the query after dropping whatever is left in the input from an earlier reply.
        /// </summary>
        private void Send()
        {
            try
            {
                // Leftover bytes from a late or partial reply are read into a throwaway array so
                // they cannot be parsed as the start of the new reply.
                int length = _SerialPort.ReadBufferQueueLength();
                if (length > 0)
                    _SerialPort.Read(new byte[length], 0, length);

                Reset();
                // _FrameState goes back to None so that Respond copies only a frame parsed for
                // this request.
                _FrameState = ModbusFrameState.None;

                byte[] data = CurrentRequest.Data as byte[];
                _SerialPort.Write(data, 0, data.Length);
                SetIOBufferRequest();

                Thread.Sleep(CurrentRequest.Delay);
            }
            catch (Exception exc)
            {
                _Log.Exception("Error while writing to serial port ", exc);
                // Rethrown so that Run's Send case takes its 5101 path.
                throw;
            }
        }

        /// <summary>
        /// Hands the complete reply (slave address to CRC) and the status to the query: 0, 5101 for
        /// an I/O error, 5106 when the retries ran out.
        /// </summary>
        private void Respond()
        {
            AsyncQueryResult query = CurrentRequest.AsyncResult as AsyncQueryResult;
            if (_FrameState == ModbusFrameState.Ready)
            {
                // The frame runs from _FrameStart up to the parse cursor, so received bytes beyond
                // the parsed frame are not returned; _FrameStart 0 and cursor 8 give an 8-byte
                // Data.
                int position = _ProcessCursorPosition - _FrameStart;
                query.Response.Data = new byte[position];
                Array.Copy(_DataBuffer, _FrameStart, query.Response.Data, 0, position);
            }
            else if (_ErrorCode.Code == 5106)
            {
                // Only 5106 gets a new DiagnosticInfo here; 5101 keeps whatever was set before,
                // and a success gets none.
                query.Response.DiagnosticInfo = new DiagnosticInfo(5106, "Failed to perform Modbus IO Operation : Number of retries " + query.RetryCount);
            }
            query.Response.StatusCode = (StatusCode)_ErrorCode.Code;
            // Set after Data and StatusCode, so the query is marked complete only once both are in
            // place.
            query.IsCompleted = true;
        }

        protected override void SetIOBufferRequest()
        {
            lock (_TrafficeQueueLock)
            {
                // Written under _TrafficeQueueLock, the same lock SetIOBufferResponse takes for
                // the response half of the entry.
                _CurrTrafficData.RequestData.Data = CurrentRequest.Data;
                _CurrTrafficData.RequestData.TimeStamp = DateTime.Now;
            }
        }

        protected override void SetIOBufferResponse(bool isValid = true)
        {
            // Unlike Respond, this logs everything received from _FrameStart to _CurrentPosition,
            // parsed or not; Math.Max turns a negative length into an empty array.
            int position = Math.Max(_CurrentPosition - _FrameStart, 0);
            byte[] data = new byte[position];
            Array.Copy(_DataBuffer, _FrameStart, data, 0, position);
            lock (_TrafficeQueueLock)
            {
                _CurrTrafficData.ResponseData.Data = data;
                _CurrTrafficData.ResponseData.TimeStamp = DateTime.Now;
                _CurrTrafficData.ResponseData.IsValid = isValid;
            }
            // Called once for each retry and once at completion, so every attempt is enqueued.
            EnqueueChannelTrafficData();
        }

        public override void Shutdown()
        {
            // The stop flag is set before the port is closed, and a failed close is logged instead
            // of thrown.
            _StopMaster = true;
            try
            {
                if (_SerialPort != null)
                    _SerialPort.Close();
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }
        }
    }
}
