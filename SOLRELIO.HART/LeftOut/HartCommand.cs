/*
 * Frames a HART command, sends it over a channel, waits for the reply and decodes it into typed
 * parameters. ExecuteCommand calls Pack to build the request bytes from _Request.Parameters and
 * polls the channel's asynchronous result until it completes or the timer expires. It then maps
 * the reply's status code to a StatusCode and calls Unpack to fill _Response.Parameters. The
 * device status byte of each reply also sets three static flags that all instances share.
 * Subclasses supply the Read and Write operations.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Base class for concrete commands. The full constructor takes the number, name and frame type
    /// from the HartCommandDefinition, so Pack and Unpack must run after it has been used.
    /// </summary>
    public abstract class HartCommand : Command
    {
        protected HartConfiguration _Configuration;
        public HartCommandRequest _Request;
        public HartCommandResponse _Response;
        public CommandStatusDefinition _CommandStatus;
        /// <summary>
        /// Definition that supplies the command number, name, frame type, request and reply
        /// layouts, and the table of command status codes used by ExecuteCommand.
        /// </summary>
        protected HartCommandDefinition _Tag;
        protected IHartDataSource _DataSource = null;
        protected IChannel _Channel = null;
        protected HartDataSource _HartDataSource = null;
        /// <summary>
        /// Passed to HiPerfTimer.Start as the wait limit for one transaction; its unit is the
        /// timer's.
        /// </summary>
        private const int _TransactionTimeOut = 720000;
        /// <summary>
        /// These flags are static, so every command instance and thread shares them. Each reply
        /// that has a parsable device status overwrites them.
        /// </summary>
        public static int _FaultActive = 0;
        public static int _PVSaturated = 0;
        public static int _PVFixed = 0;

    

        #region Properties

        private int _Number;
        public int Number { get { return _Number; } set { _Number = value; } }
        private string _Name;
        public string Name { get { return _Name; } set { _Name = value; } }

        private HartFrameType _FrameType = HartFrameType.Short;
        public HartFrameType FrameType { get { return _FrameType; } set { _FrameType = value; } }
       

        #endregion Properties

        #region Constructors

        public HartCommand(ILogger logger)
            : base(logger)
        {
            _Log = logger;
            _Request = new HartCommandRequest();
            _Response = new HartCommandResponse();
        }

        /// <summary>
        /// Runs the logger constructor first. The data source is cast both to the interface and to
        /// the concrete class, and either field is null when the cast does not match.
        /// </summary>
        public HartCommand(IDataSource dataSource, ILogger logger)
            : this(logger)
        {
            _Request = new HartCommandRequest();
            _Response = new HartCommandResponse();
            _DataSource = dataSource as IHartDataSource;
            _HartDataSource = dataSource as HartDataSource;
        }

        /// <summary>
        /// Chains through the other two constructors, so the request and response objects are
        /// created again here. The number comes from Convert.ToInt32 on the tag's Number, which
        /// throws if the value cannot be converted.
        /// </summary>
        public HartCommand(IDataSource dataSource,HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : this(dataSource,logger)
        {

            Guard.ArgumentNotNull(dataSource, "dataSource");
            Guard.ArgumentNotNull(tag, "tag");
            Guard.ArgumentNotNull(config, "config");
            Guard.ArgumentNotNull(channel, "channel");

            _Channel = channel;
            _Request = new HartCommandRequest();
            _Response = new HartCommandResponse();
            _Configuration = config;
            _DataSource = dataSource as IHartDataSource;
            _HartDataSource = dataSource as HartDataSource;
            _Tag = tag;
            _FrameType = _Configuration.GetFrameType(_Tag.FrameType);
            _Number = Convert.ToInt32(_Tag.Number);
            _Name = _Tag.Name;
        }

        #endregion Constructors

        #region Protected/Private Functions/Procedures

        /// <summary>
        /// Builds a fresh collection from the tag's Reply layout, with name, length and type only,
        /// in definition order. That order is the byte order Unpack reads in.
        /// </summary>
        protected HartParameterCollection GetReadParameterCollection()
        {

            var pc = new HartParameterCollection();

            foreach (var tmp in _Tag.Reply)
            {
                var parameter = new HartParameter(tmp.Name, tmp.Length, tmp.DataType);
                pc.Add(parameter);
            }

            return pc;
        }

        /// <summary>
        /// Like the read collection, but each parameter also carries the tag's configured Value, so
        /// Pack can serialize it.
        /// </summary>
        protected HartParameterCollection GetWriteParameterCollection()
        {
            var pc = new HartParameterCollection();

            foreach (var tmp in _Tag.Request)
            {
                var parameter = new HartParameter(tmp.Name, tmp.Length, tmp.DataType, tmp.Value);
                pc.Add(parameter);
            }

            return pc;
        }

        /// <summary>
        /// Returns StatusCode.Bad on timeout. When the reply has data, its final Code reflects only
        /// whether Unpack succeeded, which replaces any code set from the status mapping.
        /// </summary>
        public StatusCode ExecuteCommand(OperationContext context)
        {
            StatusCode result = StatusCode.Bad;
            var data = Pack();
            var query = new ChannelQuery
            {
                Context = context,
                Data = data
            };

            DateTime dtime = DateTime.Now;
            HiPerfTimer iTimer = new HiPerfTimer();
            // Starts the timer before ExecuteQuery, so the time the channel call takes counts
            // against the limit. The loop below polls the result every 10 ms.
            iTimer.Start(_TransactionTimeOut);


            var response = _Channel.ExecuteQuery(query) as AsyncQueryResult;
            while (!response.IsCompleted && !iTimer.IsExpired)
            {
                Thread.Sleep(10);
            }

            // Marks the pending result completed and clears its data, then returns Bad without
            // reading the status or changing the static flags.
            if (iTimer.IsExpired)
            {
                response.Response.Data = null;
                // We didn't recieve a response in the configured time.
                response.IsCompleted = true;
                return result;
            }

            DateTime dCurrTime = DateTime.Now;
            double totalTimeTaken = (dCurrTime - dtime).TotalSeconds;
            _Log.Error(string.Format("HartCommand::ExecuteCommand:Time Taken for executing the command number {0} is {1}",_Number,totalTimeTaken));
            



             ErrorDefinition error = null;
            // Need to check certain conditions while checking the response received from the device
            if ((response != null) && (response.Response != null) && (response.Response.StatusCode != null) && (response.Response.DeviceStatus != null))
            {
                int devicestatus;
                // The device status is parsed from its string form. If parsing fails, all three
                // flags are cleared.
                bool res = int.TryParse(response.Response.DeviceStatus.ToString(), out devicestatus);
                if (res == true)
                {
                    // Each flag tests one bit. For example, a status of 0x84 sets _FaultActive and
                    // _PVSaturated to 1 and _PVFixed to 0.
                    if ((devicestatus & 0x080) != 0)
                    {
                        _FaultActive = 1;
                    }
                    else
                    {
                        _FaultActive = 0;
                    }
                    if ((devicestatus & 0x04) != 0)
                    {
                        _PVSaturated = 1;
                    }
                    else
                    {
                        _PVSaturated = 0;
                    }
                    if ((devicestatus & 0x08) != 0)
                    {
                        _PVFixed = 1;
                    }
                    else
                    {
                        _PVFixed = 0;
                    }
                }
                else
                {
                    _FaultActive = 0; _PVSaturated = 0; _PVFixed = 0;
                }
                // Codes 7 and 16 are mapped directly to error results with fixed message keys,
                // before the tag's own status table is checked.
                if (response.Response.StatusCode.Code == 7)
                {
                    result = new StatusCode(response.Response.StatusCode.Code);
                    result.Classification = "Error";
                    result.Message = "res_in_write_protect_mode";
                    result.SpecErrorCode = 7;
                }
                else if (response.Response.StatusCode.Code == 16)
                {
                    result = new StatusCode(response.Response.StatusCode.Code);
                    result.Classification = "Error";
                    result.Message = "res_access_restricted";
                    result.SpecErrorCode = 16;
                }
                else
                {
                    // For other codes, the tag's table supplies the definition. Any entry not
                    // classified as "Error" has its Code reset to 0. Codes missing from the table
                    // keep their raw number.
                    if (_Tag.CommandStatus.TryGetValue(response.Response.StatusCode.Code, out error))
                    {
                        result = new StatusCode(error);
                        if (result.Classification != "Error")
                            result.Code = 0;
                    }
                    else
                        result = new StatusCode(response.Response.StatusCode.Code);
                }

                // A reply with no data returns the status mapping result unchanged.
                if (response.Response.Data == null)
                {
                    return result;
                }

                if (!Unpack(response.Response.Data))
                {
                    result.Code = StatusCode.Bad.Code;
                }
                else
                {
                    result.Code = StatusCode.Good.Code;
                }
            }
            else
            {
                result.Message = "No Response from the device";
                result = StatusCode.Bad;
                return result;
            }

            
            return result;
        }

        /// <summary>
        /// Splits the reply bytes across _Response.Parameters in order and passes each slice to the
        /// parameter's own Unpack. Null parameters are skipped and take no bytes.
        /// </summary>
        public virtual bool Unpack(byte[] dataBuffer)
        {
            if (_Response == null || _Response.Parameters == null || dataBuffer == null)
            {
                _Log.Error("ProfibusCommand :: Unpack : Unable to unpack the data buffer. Response is Null.");
                return false;
            }

            byte[] data = null;

            // Commands numbered above 255 carry two leading bytes in the reply, which are removed
            // before slicing. For example, a 7-byte buffer leaves 5 data bytes.
            if (_Number > 255)
            {
                data = new byte[dataBuffer.Length - 2];
                Array.Copy(dataBuffer, 2, data, 0, data.Length);
            }
            else
            {
                data = dataBuffer;
            }

            int position = 0;

            foreach (var parameter in _Response.Parameters)
            {
                if (parameter == null) continue;

                byte[] parameterBuffer = new byte[parameter.Length];

                // Fails as soon as a parameter would read past the end. For example, with lengths
                // 1 and 4 and only 4 data bytes, the second parameter needs 5 bytes and Unpack
                // returns false. Parameters already unpacked keep their new values. Extra trailing
                // bytes are ignored.
                if (data.Length < (parameter.Length + position))
                {
                    return false;
                }
                Array.Copy(data, position, parameterBuffer, 0, parameter.Length);
                position = position + parameter.Length;

                parameter.Unpack(parameterBuffer);
            }

            return true;
        }

        /// <summary>
        /// Returns null when there is no request. Otherwise the buffer is a command number prefix
        /// followed by each parameter's packed bytes, in collection order.
        /// </summary>
        public virtual byte[] Pack()
        {
            byte[] data = null;

            if (_Request == null || _Request.Parameters == null)
            {
                _Log.Error("HartCommand :: Pack : Failed to pack data. Hart Request is Null");
                return data;
            }

            int lenr = _Request.Parameters.Sum(P => P.Length);

            int npos = 1;

            // Numbers above 255 take three prefix bytes: 31, then the number's low two bytes in
            // big-endian order. For example, on a little-endian machine 1280 gives bytes 00 05 00
            // 00, which reverse to 00 00 05 00. Bytes 2 and 3 then give data[1]=0x05 and
            // data[2]=0x00, and a 4-byte payload makes the buffer 7 bytes long.
            if (_Number > 255)
            {
                data = new byte[lenr + 3];
                data[0] = 31;
                byte[] temp = BitConverter.GetBytes(_Number);
                Array.Reverse(temp);
                Array.Copy(temp, 2, data, 1, 2);
                npos = 3;
            }
            else
            {
                // Numbers up to 255 use a single prefix byte. For example, command 3 with 4
                // payload bytes gives a 5-byte buffer.
                data = new byte[lenr + 1];
                data[0] = (byte)_Number;
            }


            foreach (var parameter in _Request.Parameters)
            {
                if (parameter == null) continue;

                byte[] temp = parameter.Pack();
                // Copies exactly parameter.Length bytes from the packed result, so that value must
                // match what the parameter's Pack returns.
                Array.Copy(temp, 0, data, npos, parameter.Length);
                npos += parameter.Length;
            }

            return data;
        }

        /// <summary>
        /// Treats ERR_INVALID_SELECTION as success, the same as ERR_NONE. Every other code returns
        /// false.
        /// </summary>
        protected bool IsResponseStatusGood(byte response)
        {
            Guard.ArgumentNotNull(response, "response");

            var result = false;

            if (CommErrorCode.ERR_NONE == response ||
                CommErrorCode.ERR_INVALID_SELECTION == response)
            {
                result = true;
            }

            return result;
        }

        #endregion Protected/Private Functions/Procedures

        #region Public Functions/Procedures

        public abstract StatusCode Write(OperationContext context,
          ItemValueCollection itemsToWrite,
          out ItemResultCollection results,
          out DiagnosticInfoCollection diagnosticInfo);

        public abstract StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfo);

        /// <summary>
        /// Wraps one item in a collection and hands it to the collection overload. It returns only
        /// the first value and the first diagnostic, and leaves either null when that collection is
        /// null or empty.
        /// </summary>
        public virtual StatusCode Read(OperationContext context,
            Item itemToRead,
            out ItemValueResult resultValue,
            out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");

            var result = StatusCode.Good;
            resultValue = null;
            diagnosticInfo = null;

            var items = new ItemCollection();
            items.Add(itemToRead);
            ItemValueResultCollection values;
            DiagnosticInfoCollection diag;
            result = Read(context, items, out values, out diag);

            if (values != null && values.Count > 0) resultValue = values[0];
            if (diag != null && diag.Count > 0) diagnosticInfo = diag[0];

            return result;
        }

        public abstract StatusCode Write(OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo);

        #endregion Public Functions/Procedures
    }
}
