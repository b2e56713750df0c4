/*
 * Reads values indirectly. For each requested name defined in the command's extended reply, a
 * property string on that definition supplies a data type and an address. These are sent through
 * this command's Write, and then a separate item, ModbusDataValue, is read back through the HART
 * data source. Write builds the request from the Request definitions and empty reply slots from
 * the Reply definitions, then runs the exchange with ExecuteCommand. Read calls Write before each
 * read, and the value read back is stored under the requested name.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    public class ReadModbusItemsOverHartCommand : HartCommand
    {
        #region Constructors
        public ReadModbusItemsOverHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public ReadModbusItemsOverHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        #endregion

        #region Public
        #region Read

        /// <summary>
        /// Each item gets a result entry that carries only its identifier; no per-item status is
        /// set, and the overall outcome is the returned code.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;
            // Both parameter lists are cleared first, so entries from an earlier call are not
            // packed or matched again.
            _Request.Parameters.Clear();
            _Response.Parameters.Clear();

            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(result);
            }
            // Request parameters follow _Tag.Request order, each taking the value of the written
            // item with the same name; one with no such item is sent as 0.
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                ItemValue readItem = null;
                HartParameter p = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    readItem = itemsToWrite[paramTag.Name];
                }
                if (readItem != null)
                {
                    p.Value = readItem.Value;
                }
                _Request.Parameters.Add(p);
            }
            // Reply slots are created empty, in _Tag.Reply order, for ExecuteCommand to fill.
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter p = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(p);
            }

            // If ExecuteCommand throws, the exception is logged and Bad is returned.
            try
            {
                status = ExecuteCommand(context);
            }
            catch (Exception err)
            {
                _Log.Exception("Exception Captured", err);
                status = StatusCode.Bad;
            }
            return status;
        }

        /// <summary>
        /// Each requested name is handled on its own. Names not found in _Tag.ExtendedReply are
        /// skipped, get no entry in values and leave status unchanged.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = new StatusCode(StatusCodes.Good);
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (Item i in itemsToRead)
            {
                HartParameterTag p = _Tag.ExtendedReply.Find(i.Name);
                if (p != null)
                {
                    // The value is a property string. Its DataType and ModbusAddress entries are
                    // also stored into the ModbusOverHartDataType and ModbusOverHartStartingAddress
                    // configuration items.
                    NamedProperties nps = NamedProperties.Split((string)p.Value);

                    ItemValueCollection itemsToWrite = new ItemValueCollection();
                    VariableDefinition modbusHartDataType = _Configuration.GetDataItemDefinition("ModbusOverHartDataType");
                    modbusHartDataType.Value = nps.GetValueAsString("DataType");
                    VariableDefinition modbusStartingAddress = _Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
                    modbusStartingAddress.Value = nps.GetValueAsString("ModbusAddress");
                                       
                    // These item names must match parameter names in _Tag.Request, because Write
                    // picks request values by name.
                    ItemValue item = new ItemValue(new ItemIdentifier("ModbusHartDataType"));
                    item.Value = modbusHartDataType.Value;
                    itemsToWrite.Add(item);

                    item = new ItemValue(new ItemIdentifier("ModbusStartingAddress"));
                    item.Value = modbusStartingAddress.Value;
                    itemsToWrite.Add(item);

                    ItemResultCollection resultCollection = null;
                    // The write comes first so that the following read of ModbusDataValue refers
                    // to the type and address just set. status holds the outcome of the last failed
                    // write or read; diagnosticInfo that of the last write.
                    StatusCode writeStatus = Write(context, itemsToWrite, out resultCollection, out diagnosticInfo);
                    if (StatusCode.IsError(writeStatus))
                    {
                        status = writeStatus;
                        continue;
                    }

                    ItemValueResult modbusDataValue = null;
                    DiagnosticInfo hostDiagnosticInfo = null;
                    // ModbusDataValue is read through the data source, not from this command's own
                    // reply.
                    StatusCode readStatus = _HartDataSource.Read(context, new Item("ModbusDataValue"), out modbusDataValue, out hostDiagnosticInfo);
                    if (StatusCode.IsError(readStatus) || modbusDataValue == null)
                    {
                        status = StatusCode.Bad;
                        continue;
                    }

                    // The result holds the value under the requested name but gets no status code
                    // of its own; a failed name leaves no entry at all.
                    ItemValueResult result = new ItemValueResult(new ItemIdentifier(i.Name));
                    result.Value = modbusDataValue.Value;
                    values.Add(result);

                }
            }

            // Returns Good only if every handled name both wrote and read without error.
            return status;
        }
        #endregion
        #endregion
    }
}
