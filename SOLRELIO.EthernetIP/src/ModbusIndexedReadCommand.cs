/*
 * Reads a value that sits behind an index. For each requested item it looks up the "DataItem"
 * element of its index definition and resolves that definition's "WriteItem" and "ReadItem" items.
 * It then writes the configured index to the first and reads the second through the shared data
 * source. The single-item overload wraps the collection overload.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;
using System.Linq;


namespace SOLRELIO.EthernetIP
{
    public class ModbusIndexedReadCommand : EthernetIPModbusCommand
    {
        public ModbusIndexedReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            ItemValueResultCollection responses = null;
            DiagnosticInfoCollection diagnostics = null;
            ItemCollection items = new ItemCollection();
            items.Add(itemToRead);

            status = Read(context, items, out responses, out diagnostics);
            // The collection overload always creates values, so result is null only when no item
            // was produced.
            result = responses.FirstOrDefault();
            // The collection overload always sets its diagnostics to null, so diagnosticInfo is
            // always null here.
            diagnosticInfo = diagnostics != null ? diagnostics.ElementAt(0) : null;

            return status;
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = null;

            //decode each item from registers or coils.
            foreach (var item in itemsToRead)
            {
                Parameter param = (Parameter)_Response.Find(x => x.Name == item.Name);

                if (param != null)
                {
                    ModbusIndexCommandDefinition indexTag = _Tag as ModbusIndexCommandDefinition;

                    ElementDefinition dataItemElement = indexTag.GetElement("DataItem") as ElementDefinition; // TagCommand has name of element found in ModbusIndexTag.
                    if (dataItemElement == null)
                    {
                        // Only the command name is logged, and the item then gets no result.
                        _Log.Error(Name);
                    }

                    if (dataItemElement != null)
                    {
                        // command definition for Elements found in ModbusIndexTag -> The child
                        ModbusCommandDefinition comDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(dataItemElement.Value);

                        ElementDefinition readItemElement = comDef.GetElement("ReadItem") as ElementDefinition;
                        ElementDefinition writeItemElement = comDef.GetElement("WriteItem") as ElementDefinition;

                        ModbusCommandDefinition readComDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(readItemElement.Value);
                        ModbusCommandDefinition writeComDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(writeItemElement.Value);
                        // Write the index, then read the indexed value.
                        ItemValue writeItem = new ItemValue(writeComDef.Name, indexTag.Index);
                        ItemResult writeResult = null;
                        ItemValueResult result = null;
                        DiagnosticInfo diagnosticInfo = null;

                        // Status is reassigned for each item by the write and then by the read.
                        // The returned status is therefore that of the last call made, not a
                        // combination across items.
                        status = _EthernetIPDataSource.Write(context, writeItem, out writeResult, out diagnosticInfo);
                        // The decision uses the write result's own StatusCode rather than the
                        // returned status. If it is not good, the read is skipped and the item
                        // gets no result.
                        if(StatusCode.IsGood(writeResult.StatusCode))
                        {
                            status = _EthernetIPDataSource.Read(context, new Item(readComDef.Name), out result, out diagnosticInfo);

                            if (result != null)
                            {
                                // respone refresh.
                                ItemValueResult iresult = new ItemValueResult();
                                iresult.Name = param.Name;
                                // The read value is copied under the requested parameter's name,
                                // so callers see the indexed value as if it belonged to this item.
                                iresult.Value = result.Value;
                                iresult.StatusCode = status;
                                values.Add(iresult);
                            }
                        }
                    }
                }
            }
            return status;
        }
    }
}
