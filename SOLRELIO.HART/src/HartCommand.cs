/*
 * Base class for HART commands. It holds the command definition, the configuration, the channel,
 * the data source and the request and response parameter lists. Subclasses fill
 * _Request.Parameters and _Response.Parameters and then call ExecuteCommand. ExecuteCommand packs
 * the command number and the request parameters into bytes, sends them on the channel and polls
 * until completion or timeout. It then maps the device status code to a StatusCode and unpacks the
 * reply into the response parameters in list order. HartCommandCollection indexes commands by
 * Name.
 */
using System;
using System.Net.Sockets;

using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using System.Linq;
 
namespace SOLRELIO.HART
{
    /// <summary>
    /// Acts as base class for all hart commands to derive from.
    /// </summary>
    public abstract class HartCommand : Command
    {
        #region Declarations

        /// <summary>
        /// Both data source fields are set from the same object with "as", so either is null when
        /// the source lacks that interface or type.
        /// </summary>
        protected IHartDataSource _IHartDataSource = null;
        protected IChannel        _Channel         = null;
        protected HartDataSource _HartDataSource = null;
        protected HartConfiguration _Configuration;
        /// <summary>
        /// The default is Short. The full constructor replaces it with the value from the
        /// configuration.
        /// </summary>
        private   HartFrameType   _FrameType       = HartFrameType.Short;

        /// <summary>
        /// Hart command request data.
        /// </summary>
        public HartCommandRequest  _Request;

        /// <summary>
        /// The order and lengths of these parameters decide how Unpack splits the reply bytes.
        /// </summary>
        public HartCommandResponse _Response;
        public CommandStatusDefinition _CommandStatus;
        protected HartCommandDefinition _Tag;

        /// <summary>
        /// This is the limit passed to the timer for each transaction in ExecuteCommand.
        /// </summary>
        const int _TransactionTimeOut = 720000;

        #region Properties

        public int Number
        {
            get { return _Number; }
            set { _Number = value; }
        }
        /// <summary>
        /// Numbers above 255 switch Pack and Unpack to the extended framing.
        /// </summary>
        private int _Number;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// This is the key used by HartCommandCollection.
        /// </summary>
        string _Name;

        public HartFrameType FrameType
        {
            get { return _FrameType; }
            set { _FrameType = value; }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">logger</param>
        public HartCommand(ILogger logger)
            : base(logger)
        {
            _Log      = logger;
            _Request  = new HartCommandRequest();
            _Response = new HartCommandResponse();
        }

        public HartCommand(IDataSource dataSource, ILogger logger)
            : this(logger)
        {
            _Request  = new HartCommandRequest();
            _Response = new HartCommandResponse();

            // The request and response were already created by the chained constructor; these new
            // ones replace them.
            _IHartDataSource = dataSource as IHartDataSource;
            _HartDataSource = dataSource as HartDataSource;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public HartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
        : this(dataSource,logger)
        {
            // The chained constructors run first. These checks then reject null arguments before
            // any field set below depends on them.
            Guard.ArgumentNotNull(dataSource, "dataSource");
            Guard.ArgumentNotNull(tag, "tag");
            Guard.ArgumentNotNull(config, "config");
            Guard.ArgumentNotNull(channel, "channel");

            _Channel = channel;
            _Request  = new HartCommandRequest();
            _Response = new HartCommandResponse();
            _Configuration = config;
            _IHartDataSource = dataSource as IHartDataSource;
            _HartDataSource = dataSource as HartDataSource;
            _Tag = tag;
            // The definition's frame number is mapped through the configuration, and unmapped
            // frames become Short.
            _FrameType = _Configuration.GetFrameType((_Tag as HartCommandDefinition).FrameType);
            // This number decides the framing in Pack and Unpack.
            _Number = Convert.ToInt32(_Tag.Number);
            _Name = _Tag.Name;
        }

        #endregion
        #region Tag Config Methods

        /// <summary>
        /// Create a command response parameter collection from the tag definition.
        /// </summary>
        protected HartParameterCollection GetReadParameterCollection()
        {
            // Reply parameters carry no value yet. Only their lengths and types matter until
            // Unpack fills them.
            HartParameterCollection replyParameters = new HartParameterCollection();
            foreach (HartParameterTag parm in _Tag.Reply)
            {
                HartParameter hartParam = new HartParameter(parm.Name, parm.Length, parm.DataType);
                replyParameters.Add(hartParam);
            }
            return replyParameters;
        }

        /// <summary>
        /// Create a command request parameter collection from the tag definition.
        /// </summary>
        protected HartParameterCollection GetWriteParameterCollection()
        {
            // Unlike the reply list, request parameters carry the tag's Value, so fixed values are
            // preset.
            HartParameterCollection requestParameters = new HartParameterCollection();
            foreach (HartParameterTag parm in _Tag.Request)
            {
                HartParameter hartParam = new HartParameter(parm.Name, parm.Length, parm.DataType, parm.Value);
                requestParameters.Add(hartParam);
            }
            return requestParameters;
        }

        #endregion

        #region Execute HART Command Methods

        public StatusCode ExecuteCommand(OperationContext context)
        {
            StatusCode statCode = StatusCode.Bad;

            byte[] dataBuffer = Pack();

            ChannelQuery channelQuery = new ChannelQuery();
            channelQuery.Context = context;
            channelQuery.Data = dataBuffer;

            //Override the timout. 
            HiPerfTimer perfTimer = new HiPerfTimer();
            // The timer starts before the query is sent, so the limit covers sending as well as
            // waiting.
            perfTimer.Start(_TransactionTimeOut);
            AsyncQueryResult queryResult = _Channel.ExecuteQuery(channelQuery) as AsyncQueryResult;

            //wait for some cycles to get the status OR
            //break out of the loop if the CommandTimeOut gets expires.
            while (queryResult.IsCompleted == false && perfTimer.IsExpired == false)
            {                
                // The loop polls every 10 ms until the query completes or the timer expires.
                System.Threading.Thread.Sleep(10);
            }

            // On timeout, any response data is dropped and the result is marked completed before
            // Bad is returned.
            if (perfTimer.IsExpired == true)
            {
                //Transaction has been timed out.
                if (queryResult.Response != null)
                {
                    queryResult.Response.Data = null;
                }
                queryResult.IsCompleted = true;
                return statCode;
            }

            SOLRELIO.Common.ErrorDefinition errorDef = null;

            // A missing response, or a response with no status, returns Bad without unpacking.
            if ((queryResult.Response == null) || (queryResult.Response.StatusCode == null))
            {
                statCode.Message = "No Response from the device";
                statCode = SOLRELIO.Common.StatusCode.Bad;
                return statCode;
            }
            else
            {
                // Codes 7 and 16 get fixed Error messages, with SpecErrorCode equal to the code.
                // Any other code is looked up in the command definition's status table.
                if (queryResult.Response.StatusCode.Code == 7)
                {
                    statCode = new StatusCode(queryResult.Response.StatusCode.Code);
                    statCode.Classification = "Error";
                    statCode.Message = "res_in_write_protect_mode";
                    statCode.SpecErrorCode = 7;
                }
                else if (queryResult.Response.StatusCode.Code == 16)
                {
                    statCode = new StatusCode(queryResult.Response.StatusCode.Code);
                    statCode.Classification = "Error";
                    statCode.Message = "res_access_restricted";
                    statCode.SpecErrorCode = 16;
                }
                else
                {
                    if (this._Tag.CommandStatus.TryGetValue(queryResult.Response.StatusCode.Code, out errorDef))
                    {
                        // A table entry whose classification is not "Error" gets Code 0. For
                        // example, a code classified as "Warning" ends up with Code 0.
                        statCode = new StatusCode(errorDef);
                        if (statCode.Classification != "Error")
                        {
                            statCode.Code = 0;
                        }
                    }
                    else
                    {
                        statCode = new StatusCode(queryResult.Response.StatusCode.Code);
                    }
                }

                // With no reply data, the status mapped from the device code is returned
                // unchanged.
                if (queryResult.Response.Data == null)
                {
                    return statCode;
                }

                // Code is overwritten with Good or Bad depending on Unpack, while the message and
                // classification from the mapping stay. For example, code 7 with data that unpacks
                // successfully returns Code Good with Message "res_in_write_protect_mode".
                if (Unpack(queryResult.Response.Data) == false)
                {
                    statCode.Code = StatusCode.Bad.Code;
                }
                else
                {
                    statCode.Code = StatusCode.Good.Code;
                }
                return statCode;
            }
        }

        public virtual Boolean Unpack(byte[] dataBuffer)
        {
            #region Error Conditions
            if (_Response == null || _Response.Parameters == null || dataBuffer == null)
            {
                _Log.Error("ProfibusCommand :: Unpack : Unable to unpack the data buffer. Response is Null.");
                return false;
            }
            #endregion
            
            byte[] dataBufferTemp = null;

            // response to a command number above 255
            if (_Number > 255)
            {
                // exclude the first 2 bytes 
                dataBufferTemp = new byte[dataBuffer.Length - 2];                
                Array.Copy(dataBuffer, 2, dataBufferTemp, 0, dataBufferTemp.Length);
            }
            else
            {
                dataBufferTemp = dataBuffer;
            }

            // Variable to keep track of the offset that a particular parameter's value should be read from
            int paramOffset = 0;

            // Parameters consume the buffer in list order, each taking Length bytes, and trailing
            // bytes are ignored. For example, lengths 1 and 4 on a 6-byte buffer read byte 0, then
            // bytes 1 to 4, and ignore byte 5.
            foreach (HartParameter param in _Response.Parameters)
            {
                if (param == null)
                {
                    // param can be null for placeholder purposes
                    continue;
                }

                byte[] paramData = new byte[param.Length];
                // A buffer that is too short returns false. Parameters unpacked before this point
                // keep their new values.
                if (dataBufferTemp.Length < (param.Length + paramOffset))
                {
                    return false;
                }
                
                Array.Copy(dataBufferTemp, paramOffset, paramData, 0, param.Length);
                paramOffset += param.Length;
                param.Unpack(paramData);
            }
            return true;
        }

        public virtual Byte[] Pack()
        {
            byte[] dataBuffer = null;

            #region Error Conditions
            if (_Request == null || _Request.Parameters == null)
            {
                _Log.Error("HartCommand :: Pack : Failed to pack data. Hart Request is Null");
                return dataBuffer;
            }
            #endregion

            // The total covers only the parameter bytes. The command-number bytes are added below.
            int commandLength = _Request.Parameters.Sum(P => P.Length);

            // Variable to keep track of the offset that a particular parameter's value should get copied to 
            int paramOffset = 1;    // always starts at least at 1 because you make room for the command number

            // For command 1000 (0x3E8) on a little-endian machine, GetBytes gives E8 03 00 00.
            // Reversed, that is 00 00 03 E8, and bytes 2 and 3 give 03 E8. The buffer therefore
            // starts 1F 03 E8, and the parameters follow from offset 3.
            if (_Number > 255)
            {
                dataBuffer = new byte[commandLength + 3];
                dataBuffer[0] = (byte)(0x1f);    // the first byte of commands 256 and higher is always 31 (0x1f)
                byte[] testBytes = BitConverter.GetBytes(_Number);
                Array.Reverse(testBytes);    // reverse because we need to send the most significant byte first, after 0x1f
                Array.Copy(testBytes, 2, dataBuffer, 1, 2);    // copy command number to the 2nd and 3rd bytes
                paramOffset = 3;
            }
            else
            {
                dataBuffer = new byte[commandLength + 1];
                dataBuffer[0] = (byte)_Number;
            }

            foreach (HartParameter param in _Request.Parameters)
            {
                if (param == null)
                {
                    //Command parameter is not valid
                    continue;
                }

                byte[] paramData = param.Pack();
                // Exactly Length bytes of each parameter's packed data are copied, so offsets stay
                // in step with the lengths summed above.
                Array.Copy(paramData, 0, dataBuffer, paramOffset, param.Length);
                paramOffset += param.Length;
            }
            return dataBuffer;
        }

        #endregion
        protected bool IsResponseStatusGood(byte response)
        {
            Guard.ArgumentNotNull(response, "response");

            bool ret = false;

            // ERR_INVALID_SELECTION counts as good, as well as ERR_NONE.
            if (CommErrorCode.ERR_NONE == response || CommErrorCode.ERR_INVALID_SELECTION == response)
            {
                ret = true;
            }

            return ret;
        }
        #region Read / Write Methods

        /// <summary>
        /// The single-item read wraps the collection read, so a subclass that overrides only the
        /// collection form also serves single items.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");

            StatusCode statCode = StatusCode.Good;
            resultValue = null;
            diagnosticInfo = null;

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(itemToRead);
            ItemValueResultCollection singlevalues = null;
            DiagnosticInfoCollection singleDiag = null;

            statCode = Read(context, itemsToRead, out singlevalues, out singleDiag);
            if (singlevalues != null && singlevalues.Count > 0) resultValue = singlevalues[0];
            if (singleDiag != null && singleDiag.Count > 0) diagnosticInfo = singleDiag[0];
            return statCode;
        }
        #endregion
        #region Abstract Methods

        // Each command overrides the forms it serves; a form it does not serve is not supported.
        public virtual StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo) { results = null; diagnosticInfo = null; return StatusCode.BadNotSupported; }

        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) { values = null; diagnosticInfo = null; return StatusCode.BadNotSupported; }

        public virtual StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo) { result = null; diagnosticInfo = null; return StatusCode.BadNotSupported; }

        #endregion

    }

    #region Collections

    /// <summary>
    /// Collection class to hold hart commands.
    /// </summary>
    public class HartCommandCollection : System.Collections.ObjectModel.KeyedCollection<String, HartCommand>
    {
        #region Protected Methods

        /// <summary>
        /// Retrieves the key whereby the hart command in the KeyedCollection instance is identified.
        /// </summary>
        /// <param name="item">The hart command from which to retrieve the key.</param>
        protected override string GetKeyForItem(HartCommand item)
        {
            // Name is the key, so adding two commands with the same Name throws ArgumentException.
            // Changing Name after an add does not re-key the collection.
            return item.Name;
        }
        #endregion
    }
    #endregion
}
