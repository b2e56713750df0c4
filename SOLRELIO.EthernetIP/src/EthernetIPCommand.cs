/*
 * Base for commands that carry out one EtherNet/IP request–reply exchange. Subclasses load request
 * and response parameter collections from configuration by the tag's name. ExecuteCommand builds a
 * frame from the tag's service, class, instance and attribute codes, uses Pack's output as its
 * data, sends it on the channel and polls for the reply until a timeout. An error reply becomes an
 * Error status labelled from configuration; any other reply is decoded into the response
 * parameters by Unpack. The Read and Write forms throw NotSupportedException unless a subclass
 * overrides them.
 */
using System;
using System.Collections.Generic;

using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using NLog;
using Logger = NLog.Logger;
using SOLRELIO.Util;
using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    public abstract class EthernetIPCommand : Command
    {
        protected EthernetIPConfiguration _Configuration;
        protected EthernetIPCommandDefinition _Tag;
        protected EthernetIPDataSource _EthernetIPDataSource;
        IChannel _Channel;
        /// <summary>
        /// The timeout for one exchange, passed to HiPerfTimer.Start.
        /// </summary>
        const int _TransactionTimeOut = 50000;
        protected RequestParameterCollection _Request;
        protected ResponseParameterCollection _Response;

        /// <summary>
        /// When true, ExecuteCommand uses WriteServiceCode, which requires the tag to be a
        /// ModbusCommandDefinition; the cast throws InvalidCastException for any other tag type.
        /// </summary>
        protected bool IsWriteCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Each command class overrides the forms it serves; the others are not supported.
        /// </summary>
        public virtual StatusCode Write(
            OperationContext context,
            ItemValueCollection itemsToWrite,
            out ItemResultCollection results,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        public virtual StatusCode Read(
           OperationContext context,
           ItemCollection itemsToRead,
           out ItemValueResultCollection values,
           out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        public virtual StatusCode Write(
            OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every constructor chain starts here, so both parameter collections begin empty until a
        /// subclass replaces them.
        /// </summary>
        public EthernetIPCommand( Logger logger ) : base( logger )
        {
            IsWriteCommand = false;
            _Request = new RequestParameterCollection();
            _Response = new ResponseParameterCollection();
        }

        /// <summary>
        /// The as cast gives null for any other IDataSource type.
        /// </summary>
        public EthernetIPCommand(IDataSource dataSource, Logger logger) : this(logger)
        {
            _EthernetIPDataSource = dataSource as EthernetIPDataSource;
        }

        public EthernetIPCommand(
            IDataSource dataSource,
            CommandDefinition tag,
            SOLRELIO.Configuration.Configuration config,
            IChannel channel,
            Logger logger )
            : this( dataSource, logger )
        {
            Guard.ArgumentNotNull(dataSource, "dataSource");
            Guard.ArgumentNotNull(tag, "tag");
            Guard.ArgumentNotNull(config, "config");
            Guard.ArgumentNotNull(channel, "channel");
            
            _Channel = channel;
            // config and tag must be the EthernetIP types, because as yields null otherwise and
            // later methods dereference these fields.
            _Configuration = config as EthernetIPConfiguration;
            _EthernetIPDataSource = dataSource as EthernetIPDataSource;
            _Tag = tag as EthernetIPCommandDefinition;
        }

        /// <summary>
        /// Returns an Error status carrying the device code when the reply reports an error. It
        /// returns BadUnexpectedError when the data is missing or does not unpack, the reply's own
        /// status on success, and Bad when there is no reply status at all.
        /// </summary>
        public StatusCode ExecuteCommand()
        {
            StatusCode statusCode = StatusCode.Bad;
            
            EthernetIPFrame frame;
            if (IsWriteCommand)
            {
                frame = new EthernetIPFrame(((ModbusCommandDefinition)_Tag).WriteServiceCode, _Tag.ClassId, _Tag.InstanceId, _Tag.AttributeId);
            }
            else
            {
                frame = new EthernetIPFrame(_Tag.ServiceCode, _Tag.ClassId, _Tag.InstanceId, _Tag.AttributeId);
            }

            // The packed request parameters become the frame's data; frame.Pack produces the bytes
            // sent on the channel.
            frame.Data = Pack();
            byte[] buffer = frame.Pack();
            ChannelQuery query = new ChannelQuery();
            query.Data = buffer;
            HiPerfTimer timer = new HiPerfTimer();

            // Gives the query a default context with priority 1 when it has none.
            if (query.Context == null)
            {
                query.Context = new OperationContext();
                query.Context.Priority = 1;
            }

            timer.Start(_TransactionTimeOut);
            AsyncQueryResult result = _Channel.ExecuteQuery(query) as AsyncQueryResult;
            // Polls every 10 ms, blocking the calling thread until the query completes or the
            // timer expires.
            while (!result.IsCompleted && !timer.IsExpired)
            {
                System.Threading.Thread.Sleep(10);
            }

            if (timer.IsExpired)
            {
                // On timeout the reply data is cleared; the missing data is then reported as a Bad
                // status if the status code is not an error.
                result.Response.Data = null;
                result.IsCompleted = true;
            }

            // A missing reply or missing status falls through to Bad.
            if (result != null && result.Response != null && result.Response.StatusCode != null)
            {
            
                if (StatusCode.IsError(result.Response.StatusCode))
                {
                    // Configuration supplies only the message text; a code with no definition
                    // still gives an Error status, just without a label.
                    StatusCodeDefinition statusCodeDefinition = _Configuration.GetStatusCodeDefinition(result.Response.StatusCode.Code);

                    statusCode = new StatusCode(result.Response.StatusCode.Code);
                    statusCode.Classification = "Error";
                    if (statusCodeDefinition != null)
                    {
                        statusCode.Message = statusCodeDefinition.Label;
                    }

                    statusCode.SpecErrorCode = result.Response.StatusCode.Code;

                    return statusCode;
                }

                //
                // unpack the payload into a collection of ParameterTags                
                //
                if (result.Response.Data == null || !Unpack(result.Response.Data))
                {
                    // Missing data, including data cleared on timeout, and a reply too short for
                    // the response layout both end here.
                    statusCode = StatusCode.BadUnexpectedError;
                    return statusCode;
                }
                // The reply's own status is passed back unchanged.
                statusCode = result.Response.StatusCode;
                return statusCode;
            }
            statusCode = StatusCode.Bad;
            return statusCode;

        }
        
        /// <summary>
        /// Copies each ungrouped response parameter from bytes Index+2 up to Index+2+Length, after
        /// a 2-byte header. For example, Index 4 and Length 2 read bytes 6 and 7 and need at least
        /// 8 bytes. The required length only grows, so once one parameter does not fit, every later
        /// one fails too; earlier parameters keep their new values and false is returned.
        /// </summary>
        public virtual bool Unpack(byte[] commandBuffer)
        {
            Guard.CollectionNotNullOrEmpty(commandBuffer, "commandBuffer");
            bool unpacking = true;
            int HEADER_SIZE = 2;
            int dataResponseLength = 1;

            foreach (Parameter parameterResponseTag in _Response)
            {
                // Grouped parameters are skipped; the bit-index commands derive their values from
                // the group word.
                if (parameterResponseTag.Group == null)
                {
                    // Keeps the largest end of data (header + Index + Length) seen so far. The
                    // length check compares against that.
                    dataResponseLength = Math.Max(dataResponseLength, parameterResponseTag.Index + HEADER_SIZE + parameterResponseTag.Length);
                    byte[] result = new byte[parameterResponseTag.Length];
                
                    if (commandBuffer.Length < dataResponseLength)
                        unpacking = false;
                    else
                    {
                        Array.Copy(commandBuffer, parameterResponseTag.Index + HEADER_SIZE, result, 0, parameterResponseTag.Length);
                        if (parameterResponseTag.DataType == "Float")
                        {
                            // BitConverter.ToSingle uses the machine's byte order and needs Length
                            // of at least 4.
                            parameterResponseTag.Value = BitConverter.ToSingle(result, 0);
                        }
                        else
                        {
                            parameterResponseTag.Value = PackUtil.UnpackCIP(result, parameterResponseTag, _Log, 1);
                        }
                    }
                }
            }

            return unpacking;

        }

        protected ResponseParameterCollection GetResponseParameterCollection()
        {
            // Uses _Configuration and _Tag, so it must run after the full constructor has set
            // them.
            List<IParameter> allResponseParameters = _Configuration.GetResponseCollection(_Tag.Name);
            ResponseParameterCollection responseParameters = new ResponseParameterCollection();
            responseParameters.AddRange(allResponseParameters);
            return responseParameters;
        }

        protected RequestParameterCollection GetRequestParameterCollection()
        {
            List<IParameter> allRequestParameters = _Configuration.GetRequestCollection(_Tag.Name);
            RequestParameterCollection requestParameters = new RequestParameterCollection();
            requestParameters.AddRange(allRequestParameters);
            return requestParameters;
        }

        #region Public Methods
        /// <summary>
        /// Concatenates each request parameter's PackCIP bytes in collection order, taking Length
        /// bytes from each, with no header. For example, lengths 2 and 4 give a 6-byte buffer with
        /// the second parameter at offset 2. A parameter whose PackCIP returns null is skipped
        /// without advancing the offset, which leaves zero bytes at the end of the buffer.
        /// </summary>
        public virtual byte[] Pack()
        {
            if (_Request == null)
            {
                _Log.Debug("EthernetIPCommand::Pack: Request is NULL. Returning Null.");
                return null;
            }
            int dataLength = 0;
            // Note. We dont have header in this packet
            foreach (Parameter param in _Request)
            {
                dataLength += param.Length;
            }
            byte[] result = new byte[dataLength];
            int i = 0;
            foreach (Parameter param in _Request)
            {
                byte[] buffer = PackUtil.PackCIP(param, _Log, 1);
                if (buffer != null)
                {
                    Array.Copy(buffer, 0, result, i, param.Length);
                    i += param.Length;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Wraps the item in a one-element collection and calls the virtual collection Read, so the
        /// subclass override decides the outcome. The first result and first diagnostic are
        /// returned, or null when there are none.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            StatusCode result = StatusCode.Good;
            resultValue = null;
            diagnosticInfo = null;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(itemToRead);
            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticCollection = null;
            StatusCode sc = this.Read(context, itemsToRead, out resultCollection, out diagnosticCollection);
            if (resultCollection != null && resultCollection.Count > 0)
            {
                resultValue = resultCollection[0];
            }
            if (diagnosticCollection != null && diagnosticCollection.Count > 0)
            {
                diagnosticInfo = diagnosticCollection[0];
            }
            return sc;
        }
        #endregion Public Methods              
    }
}
