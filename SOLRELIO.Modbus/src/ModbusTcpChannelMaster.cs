/*
 * Acts as a Modbus TCP master over one socket: Initialize reads the host and port, Connect opens
 * the TcpClient and wraps its stream in a reader and a writer, and Run then drives each request
 * through a state machine. The machine takes the next query, writes it, collects reply bytes into
 * _DataBuffer and parses them one field per ProcessIncomingData call, then retries or completes
 * the query's AsyncQueryResult. The parse state lives in shared fields, chiefly _FrameState, the
 * frame enumerator, _CurrentPosition, _ProcessCursorPosition, _FrameStart and _ResponseFrame, so
 * parsing can stop when data runs short and resume after more arrives. PreProcessRequest wraps
 * each outgoing query in a six-byte MBAP header. SetIOBufferRequest and SetIOBufferResponse record
 * every exchange as traffic data.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

using SOLRELIO.Common;
using SOLRELIO.DataAccess;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Modbus Tcp Channel Communication Base
    /// </summary>
    public class ModbusTcpChannelMaster : ModbusChannelBase, IChannel
    {
        /// <summary>
        /// Protected Variables
        /// </summary>
        protected TcpClient _Client;
        /// <summary>
        /// Protected Variables
        /// </summary>
        protected BinaryReader _Reader;
        /// <summary>
        /// Protected Variables
        /// </summary>
        protected BinaryWriter _Writer;
        /// <summary>
        /// Protected Variables
        /// </summary>
        protected Stream _Stream;
        /// <summary>
        /// Protected Variables
        /// </summary>
        protected String _Host;
        /// <summary>
        /// Protected Variables
        /// </summary>
        protected UInt16 _Identifier;

        /// <summary>
        /// Protected Variables
        /// </summary>
        protected int _Port = 502;
        /// <summary>
        /// Holds the message of the last exception caught in Connect, which is copied into the
        /// failure diagnostic's Data.
        /// </summary>
        private String _ExceptionMessage = String.Empty;
        
        public ModbusTcpChannelMaster(ILogger logger) : base(logger)
        {
        }
        
        public ModbusTcpChannelMaster(NamedProperties connectionProperties, ILogger logger)
            : base(connectionProperties, logger)
        {
        }

        #region Public members

        #region IChannelProtocol Members

        public override void Initialize(NamedProperties connectionProperties)
        {
            // Host and port are parsed only while _Host is empty, so a later Initialize call keeps
            // the endpoint that was set first.
            base.Initialize(connectionProperties);
            if (string.IsNullOrEmpty(_Host))
            {
                #region Parse device connection string and assign the parameter values

                Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
                Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
                // Both IPADDRESS and PORT must be present before they are read, so a missing key
                // fails here rather than producing an empty host.
                Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties", "IPADDRESS", "PORT");
                _Host = _ConnectionProperties.GetFailSafeString("IPADDRESS");
                _Port = _ConnectionProperties.GetAsInteger("PORT");
                // The timeout is passed to _Timer.Start each time a request is sent, which bounds
                // how long Run stays in the Receive state.
                _TimeoutPeriod = 3000;
                #endregion
            }
        }

        #region Tasks

        /// <summary>
        /// Connect to device
        /// </summary>
        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            String txt = String.Empty;
            diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Bad };
            try
            {
                // This TcpClient constructor resolves the host and connects synchronously, so an
                // unreachable endpoint surfaces as one of the exceptions handled below.
                _Client = new TcpClient(_Host, _Port);
                // Disabling Nagle's algorithm sends each small Modbus request immediately instead
                // of holding it back to be coalesced.
                _Client.NoDelay = true;
                _Stream = _Client.GetStream();
                // The reader and the writer share the one network stream, so Run reads replies and
                // Send writes requests on the same connection.
                _Reader = new BinaryReader(_Stream);
                _Writer = new BinaryWriter(_Stream);
                Startup();
                diagnosticInfo.StatusCode = StatusCode.Good;
            }
            catch (ArgumentNullException nullErr)
            {
                txt = String.Format("The hostname parameter is null.");
                _ExceptionMessage = nullErr.Message;
                // Every failure path sets the same status code, 5101; the exception type only
                // changes the message text.
                diagnosticInfo.StatusCode = new StatusCode(5101);
            }
            catch (ArgumentOutOfRangeException rangeErr)
            {
                txt = String.Format("The IP address {0} and port {1} parameter is not in range.", _Host, _Port);
                _ExceptionMessage = rangeErr.Message;
                diagnosticInfo.StatusCode = new StatusCode(5101); ;
            }
            catch (SocketException socketErr)
            {
                txt = String.Format("No connection could be made because the target machine actively refused it {0} : {1} ", _Host, _Port);
                _ExceptionMessage = socketErr.Message;
                diagnosticInfo.StatusCode = new StatusCode(5101); ;
            }
            catch (Exception ex)
            {
                txt = String.Format("Error occured while conncting to IP address {0} and port {1}.", _Host, _Port);
                _ExceptionMessage = ex.Message;
                diagnosticInfo.StatusCode = new StatusCode(5101);
            }
            finally
            {
                if (!StatusCode.IsGood(diagnosticInfo.StatusCode))
                {
                    // On failure, the diagnostic is rebuilt so that it carries the connection
                    // namespace, the message text, the connection properties and the raw exception
                    // message together.
                    diagnosticInfo = new DiagnosticInfo(diagnosticInfo.StatusCode, Namespace.Connection, SerialPortErrors.SerialPortNotOpen, txt);
                    diagnosticInfo.PropertyString = _ConnectionProperties.ToString();
                    diagnosticInfo.Data = _ExceptionMessage.ToString();
                }
            }
            return diagnosticInfo.StatusCode;
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Runs the request loop until StopMaster is set. The loop goes None to Ready to Send to
        /// Receive, and from Receive to either Completed or Retry; Retry leads back to Send or on
        /// to Completed, and Completed starts over at None. Each query therefore ends up answered
        /// exactly once through Respond.
        /// </summary>
        protected override void Run()
        {
            try
            {
                _IsRunning = true;

                // The status variable persists across loop passes but is reassigned by the first
                // ProcessIncomingData call before each use.
                FrameProcessStatus status = FrameProcessStatus.None;
                while (StopMaster == false)
                {
                    switch (_SendState)
                    {
                        case ModbusMasterRequestState.None:
                            _SendState = ModbusMasterRequestState.Ready;
                            // Clearing the error code at the start of each request stops a failure
                            // from the previous query leaking into this one.
                            _ErrorCode = (StatusCode)0;
                            break;

                        case ModbusMasterRequestState.Ready:
                            CurrentRequest = GetNextRequest();
                            _SendState = ModbusMasterRequestState.Send;
                            break;

                        case ModbusMasterRequestState.Send:
                            try
                            {
                                // Each attempt, including each retry, gets a fresh traffic record,
                                // which Send and SetIOBufferResponse then fill in.
                                _CurrTrafficData = new IOBuffer();
                                Send();
                                _ResponseFrame = new ModbusFrame();
                                // The timeout clock starts only after the write and the post-send
                                // delay in Send have finished.
                                _Timer.Start(_TimeoutPeriod); // Start Timer
                                _SendState = ModbusMasterRequestState.Receive;
                            }
                            catch (Exception)
                            {
                                // A failed write skips the retry path entirely and completes the
                                // query with error code 5101.
                                AsyncQueryResult query = CurrentRequest.AsyncResult as AsyncQueryResult;
                                query.Response.DiagnosticInfo = new DiagnosticInfo(_ErrorCode);
                                query.Response.DiagnosticInfo.AdditionalInfo = "Error While writing to serial port";
                                _ErrorCode = (StatusCode)5101;
                                _SendState = ModbusMasterRequestState.Completed;
                            }

                            break;

                        case ModbusMasterRequestState.Receive:
                            #region Receive and process incoming data

                            if (_Timer.IsExpired == false)
                            {
                                try
                                {
                                    // When no bytes are waiting, the loop sleeps for 5 ms and
                                    // comes back to this state, so it polls until data arrives or
                                    // the timer expires.
                                    if (_Client.Available > 0) // Read all available data
                                    {
                                        int result = ReadAvailableData();
                                        _CurrentPosition += result;

                                        do
                                        {
                                            // ProcessIncomingData consumes at most one frame field
                                            // per call and returns More, so this loop keeps
                                            // stepping until the frame completes, fails, or runs
                                            // short of bytes.
                                            status = ProcessIncomingData();

                                            if (status == FrameProcessStatus.NotEnoughData)
                                            {
                                                // If the buffer is already full while the frame
                                                // still needs bytes, no further read can help, so
                                                // the response is treated as a frame error and
                                                // retried.
                                                if (_CurrentPosition >= _DataBuffer.Length)
                                                {
                                                    _Log.Error("ModbusTcpChannelMaster::Run: Response exceeds receive buffer size");
                                                    status = FrameProcessStatus.Error;
                                                    break;
                                                }
                                                Thread.Sleep(5);
                                                if (_Client.Available > 0)
                                                {
                                                    result = ReadAvailableData();
                                                    _CurrentPosition += result;
                                                }
                                                else
                                                {
                                                    // Leaving with NotEnoughData keeps the state at
                                                    // Receive, and the next pass resumes parsing from
                                                    // the saved frame state and cursor.
                                                    break;
                                                }
                                            }
                                        } while ((status != FrameProcessStatus.Error) && (status != FrameProcessStatus.Completed));

                                        if (status == FrameProcessStatus.Completed)
                                        {
                                            _SendState = ModbusMasterRequestState.Completed;
                                        }

                                        if (status == FrameProcessStatus.Error)
                                        {
                                            // A malformed or mismatched frame is retried, just
                                            // like a timeout.
                                            _SendState = ModbusMasterRequestState.Retry;
                                        }
                                    }
                                    else
                                    {
                                        Thread.Sleep(5);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _Log.Exception("Error while reading from serial port ", ex);
                                    _ErrorCode = (StatusCode)5101;
                                    _SendState = ModbusMasterRequestState.Completed;
                                }
                            }
                            else
                            {
                                // Read Timeout
                                _SendState = ModbusMasterRequestState.Retry;
                            }

                            #endregion

                            break;

                        case ModbusMasterRequestState.Retry:
                            AsyncQueryResult queryResult = CurrentRequest.AsyncResult as AsyncQueryResult;
                            // RetryCount counts the retries already made, so with NumberOfRetry
                            // set to 2 a query is sent at most three times before completing with
                            // error code 5106.
                            if (queryResult.RetryCount < CurrentRequest.Context.NumberOfRetry)
                            {
                                // Before resending, the failed attempt is recorded in the traffic
                                // data as an invalid response.
                                this.SetIOBufferResponse(false);
                                queryResult.RetryCount++;
                                _ErrorCode = (StatusCode)0;
                                Thread.Sleep(CurrentRequest.RetryDelay);      // Sleep channel for sometime
                                _SendState = ModbusMasterRequestState.Send;
                            }
                            else
                            {
                                _SendState = ModbusMasterRequestState.Completed;

                                _ErrorCode = (StatusCode)5106;
                            }
                            break;

                        case ModbusMasterRequestState.Completed:
                            #region Set response data to the query

                            // The traffic record is always written here, whether or not the query
                            // succeeded.
                            SetIOBufferResponse(true);

                            Respond();

                            _SendState = ModbusMasterRequestState.None;

                            #endregion


                            break;
                    }
                }
                _Log.Info(string.Format("ModbusTcpChannelMaster::Run: Modbus Channel on {0} is Closed ", _Port));
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }
            // Whether the loop exits normally or through an exception, the running flag is cleared
            // and the connection is closed.
            _IsRunning = false;

            Shutdown();
        }

        #region Private Task

        private int ReadAvailableData()
        {
            // The count is clamped to the buffer's free space. For example, with a 260-byte
            // buffer, _CurrentPosition at 250 and 20 bytes available, only 10 bytes are read. A
            // full buffer returns 0 without touching the stream.
            int count = Math.Min(_Client.Available, _DataBuffer.Length - _CurrentPosition);
            if (count <= 0)
            {
                return 0;
            }
            return _Reader.Read(_DataBuffer, _CurrentPosition, count);
        }

        private void Respond()
        {
            AsyncQueryResult query = CurrentRequest.AsyncResult as AsyncQueryResult;
            // Response data is copied only for a fully parsed frame. A query that timed out or
            // failed gets only its status code and its completed flag.
            if (_FrameState == ModbusFrameState.Ready)
            {
                // The copy runs from _FrameStart, which is set at the unit id byte, up to the
                // parse cursor. The response therefore holds the unit id and the PDU without the
                // MBAP header.
                int Position = _ProcessCursorPosition - _FrameStart;
                if (Position < 4 && _ResponseFrame.IsErrorFrame == false)
                {
                    _Log.Info("ModbusTcpChannelMaster::Respond: Couldn't read complete data...");
                }
                query.Response.Data = new byte[Position];
                Array.Copy(_DataBuffer, _FrameStart, query.Response.Data, 0, Position);

                // A reply shorter than 4 bytes gets a diagnostic carrying code 5106 and the retry
                // count, even though the frame parsed.
                if (query.Response.Data == null || query.Response.Data.Length < 4)
                {
                    query.Response.DiagnosticInfo = new DiagnosticInfo(5106);
                    query.Response.DiagnosticInfo.AdditionalInfo = "Failed to perform Modbus IO Operation : Number of retries " + query.RetryCount.ToString();
                }
            }

            // The query's status comes from _ErrorCode, which is 0 on success, 5101 after an I/O
            // exception and 5106 after retries run out.
            query.Response.StatusCode = (StatusCode)_ErrorCode.Code;
            query.IsCompleted = true;
        }

        #endregion

        #region Modbus tcp specific critical section

        /// <summary>
        /// Write Query String to device
        /// </summary>
        internal void Send()
        {
            try
            {
                #region Flush remaining data from the serial port
                // clean up any garbage data from previous query
                int length = _Client.Available;
                // Any bytes still waiting on the socket, such as a late reply to an earlier
                // attempt, are read and discarded so they cannot be parsed as the answer to this
                // request.
                if (length > 0)
                {
                    byte[] rubbish = new byte[length];
                    _Reader.Read(rubbish, 0, length);
                    rubbish = null;
                }
                #endregion

                Reset();
                
                // Setting the frame state to None makes the next ProcessIncomingData call restart
                // with the generic TCP header pattern.
                _FrameState = ModbusFrameState.None;


                byte[] data = CurrentRequest.Data as byte[];

                _Writer.Write(data, 0, data.Length);

                SetIOBufferRequest();

                #region Optional : Delay channel for sometime after communcation

                // The configured delay blocks this channel's thread after every write, before the
                // response timer starts.
                Thread.Sleep(CurrentRequest.Delay);
                #endregion
            }
            catch (Exception exc)
            {
                _Log.Exception("Error while writing to serial port ", exc);
                // The exception is rethrown so that the Send case in Run completes the query with
                // error code 5101.
                throw;
            }
        }

        protected override void SetIOBufferRequest()
        {
            // The same lock guards both halves of the traffic record, so whatever reads it sees
            // each half written as a unit.
            lock (_TrafficeQueueLock)
            {
                _CurrTrafficData.RequestData.Data = CurrentRequest.Data;
                _CurrTrafficData.RequestData.TimeStamp = DateTime.Now;
            }
        }

        protected override void SetIOBufferResponse(bool isValid = true)
        {
            byte[] data = null;
            // Position is the length of the parsed frame from the unit id onward, the same span
            // that Respond copies into the query.
            int Position = _ProcessCursorPosition - _FrameStart;
            
            if (_TransmissionMode == ModbusTransmissionMode.Ascii)
            {
                // convert ascii data to rtu
                data = ModbusHelper.ConvertAsciiToRtu(_DataBuffer, _FrameStart + 1, Position - 5);// remove frame start and end
            }
            else
            {
                data = new byte[Position];
                Array.Copy(_DataBuffer, _FrameStart, data, 0, Position);
            }

            lock (_TrafficeQueueLock)
            {
                _CurrTrafficData.ResponseData.Data = data;
                _CurrTrafficData.ResponseData.TimeStamp = DateTime.Now;
                _CurrTrafficData.ResponseData.IsValid = isValid;
            }

            // The traffic record is queued once its response half is set, once per attempt.
            EnqueueChannelTrafficData();


        }
        
        /// <summary>
        /// Check if enough data is in the buffer
        /// </summary>
        protected bool HasRequiredData(int reqBytes)
        {
            // The check passes when at least reqBytes unread bytes lie past the cursor. With
            // _CurrentPosition 10 and the cursor at 8, a request for 2 bytes passes and a request
            // for 3 fails.
            if ((_CurrentPosition - (_ProcessCursorPosition + reqBytes)) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Process Incoming Data
        /// </summary>
        private FrameProcessStatus ProcessIncomingData()
        {
            // Each case checks that its field's bytes have arrived before consuming them. A short
            // field returns NotEnoughData without moving the cursor, so the same state retries the
            // same bytes once more data arrives.
            switch (_FrameState)
            {
                case ModbusFrameState.None:
                    // Every reply starts with the generic TCP pattern; the enumerator is swapped
                    // for a function-specific pattern once the function code is known.
                    _FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GenericTcpPattern);
                    _FrameEnum.MoveNext();
                    _FrameState = _FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.Identifier:
                    // The 2-byte transaction identifier is stepped over here; its value is not
                    // compared with the request.
                    if (HasRequiredData(2))
                    {
                        var high = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        short word = (short)(high << 8);
                        word |= _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.Protocol:
                    // The protocol identifier is stepped over in the same way, with no value
                    // check.
                    if (HasRequiredData(2))
                    {
                        var high = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        short word = (short)(high << 8);
                        word |= _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.MessageLength:
                    // The MBAP length field is skipped too; the frame's end is found from the
                    // function-specific fields instead.
                    if (HasRequiredData(2))
                    {
                        var high = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        short word = (short)(high << 8);
                        word |= _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.SlaveAddress:
                    if (HasRequiredData(1))
                    {
                        // The frame start is set at the unit id, so copies of the response leave
                        // out the 6-byte MBAP header.
                        _FrameStart = _ProcessCursorPosition;
                        _ResponseFrame.SlaveAddress = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.FunctionCode:
                    if (HasRequiredData(1))
                    {
                        byte functionCode = _DataBuffer[_ProcessCursorPosition];
                        _ResponseFrame.FunctionCode = functionCode;
                        _ProcessCursorPosition++;
                        try
                        {
                            // Switching to the enumerator for this function code defines the
                            // remaining fields to parse. An unknown code throws
                            // NotImplementedException, which is reported as a frame error.
                            _FrameEnum = ModbusFrameStateMap.GetEnumerator(functionCode);
                        }
                        catch (NotImplementedException ex)
                        {
                            _Log.Exception("Invalid modbus function code ", ex);
                            return FrameProcessStatus.Error;
                        }

                        // Skip data byte read
                        if ((_ResponseFrame.FunctionCode == ModbusFunctionCode.WriteSingleCoil) || (_ResponseFrame.FunctionCode == ModbusFunctionCode.WriteSingleRegister))
                        {
                            // These write replies carry no byte-count field, so the data length is
                            // fixed at 2 here for the Data state to consume.
                            _ResponseFrame.DataCount = 2;
                        }

                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.Address:
                    if (HasRequiredData(2))
                    {
                        // Buffer contains frame address in 2 subsequent bytes
                        // first face
                        _ResponseFrame.Address = (short)ModbusHelper.ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);

                        // move pointer for usage in next 2 bytes
                        _ProcessCursorPosition += 2;

                        // instruct message system to read next frame part (quantity)
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.RegisterCount:
                    if (HasRequiredData(2))
                    {
                        // Buffer contains frame quantity in 2 subsequent bytes
                        _ResponseFrame.Quantity = (short)ModbusHelper.ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);

                        // move pointer for usage in next 2 bytes
                        _ProcessCursorPosition += 2;

                        // instruct message system to read next frame part
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.Exception:
                    if (HasRequiredData(1))
                    {
                        // The cursor is not moved here. Setting DataCount to 1 lets the next
                        // state, Data, consume the exception code byte, while IsErrorFrame lets
                        // Respond accept the short reply without logging it as incomplete.
                        _ResponseFrame.DataCount = 1;
                        _ResponseFrame.IsErrorFrame = true;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        byte ExceptionCode = _DataBuffer[_ProcessCursorPosition];
                        _Log.Error(string.Format("ModbusTcpChannelMaster::ProcessIncomingData: Process Exception, Modbus Exception code = {0}", ExceptionCode.ToString()));
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.DataCount:
                    if (!HasRequiredData(1))
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case ModbusFrameState.ByteCount:
                    if (HasRequiredData(1))
                    {
                        // The byte count sets how many bytes the Data state waits for. For
                        // example, a reply to a read of 3 registers carries 6 here, and Data then
                        // needs 6 more bytes.
                        _ResponseFrame.DataCount = _DataBuffer[_ProcessCursorPosition];  // Numbrt of bytes in data
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.Data:
                    // The payload is skipped in one step once all DataCount bytes are present; the
                    // raw bytes stay in _DataBuffer for Respond to copy.
                    if (HasRequiredData(_ResponseFrame.DataCount))
                    {
                        _ProcessCursorPosition += _ResponseFrame.DataCount;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.CheckByte:
                    byte[] request = CurrentRequest.Data as byte[];
                    // Index 7 is the function code after the 6-byte MBAP header and unit id; an
                    // exception reply (code | 0x80) answers the same function.
                    if (request[7] != (_ResponseFrame.FunctionCode & 0x7F))
                    {
                        _FrameState = ModbusFrameState.Error;
                        return FrameProcessStatus.Error;
                    }

                     // Modbus TCP frames carry no checksum, so a matching function code completes
                     // the frame.
                     _FrameState = ModbusFrameState.Ready;
                    return FrameProcessStatus.Completed;
                default:
                    // A state with no case here throws, and the catch in Run turns that into a
                    // completed query with error code 5101.
                    throw new Exception();
           }
            throw new Exception();
        }

        public override void Shutdown()
        {
            // The stop flag is set before anything is closed, so the loop in Run can end even if
            // closing a stream fails.
            _StopMaster = true;

            // Each close has its own try block, so a failure closing the reader does not stop the
            // writer or the client from being closed.
            try
            {
                if (_Reader != null)
                {
                    _Reader.Close();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }

            try
            {
                if (_Writer != null)
                {
                    _Writer.Close();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }

            try
            {
                if (_Client != null)
                {
                    _Client.Close();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }
        }

        #endregion

        /// <summary>
        /// Make necessary modification in request if required
        /// </summary>
        protected override void PreProcessRequest(IChannelQuery query)
        {
            // The identifier wraps before it is incremented, so it cycles through 1 to 0xFFFB. For
            // example, after 0xFFFB the next request resets it to 0 and sends 1.
            if (_Identifier > 0xFFFA)
            {
                _Identifier = 0;
            }

            _Identifier++;

            // The query's last two bytes are dropped and the rest is sent behind the header. An
            // 8-byte query becomes a 12-byte frame: identifier, protocol 0, length high byte 0,
            // length 6, then 6 bytes, leaving the unit id at index 6 and the function code at
            // index 7.
            byte[] data = query.Data as byte[];
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)(_Identifier >> 8));
            ms.WriteByte((byte)(_Identifier));
            ms.WriteByte(0);
            ms.WriteByte(0);
            ms.WriteByte(0);
            // Only the low byte of the length is computed, so the high byte is always 0 and the
            // length is correct only when the data after trimming is at most 255 bytes.
            ms.WriteByte((byte)(data.Length - 2));
            ms.Write(data, 0, data.Length - 2);
            ms.Seek(0, SeekOrigin.Begin);
            query.Data = ms.ToArray();
        }

        protected override bool IsValidRequest(IChannelQuery query)
        {
            // Every query is accepted as valid, whatever its content.
            return true;
        }
    }
}
