/*
 * For each requested item that matches a response parameter, the command resolves the tag's
 * DataItem element into ReadItem, WriteRowItem and WriteColumnItem definitions. It writes the
 * tag's Row and Column through the shared EthernetIP data source, then reads the selected value.
 * The result is reported under the parameter's name. ExecuteCommand is not called here, so all
 * device traffic goes through _EthernetIPDataSource. The single-item Read wraps its item in a
 * collection, delegates to the collection Read and keeps the first result.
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
    /// <summary>
    /// Like the indexed read, but it writes both a row and a column before reading the selected
    /// cell.
    /// </summary>
    public class ModbusMultiIndexedReadCommand : EthernetIPModbusCommand
    {
        public ModbusMultiIndexedReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            ItemValueResultCollection responses = null;
            DiagnosticInfoCollection diagnostics = null;
            ItemCollection items = new ItemCollection();
            items.Add(itemToRead);

            // The collection overload always leaves diagnostics null, so diagnosticInfo ends null.
            // Result is null when the item matched no parameter, had no DataItem element, or its
            // write failed.
            status = Read(context, items, out responses, out diagnostics);
            result = responses.FirstOrDefault();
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
                // Items with no matching response parameter are skipped and add no result.
                Parameter param = (Parameter)_Response.Find(x => x.Name == item.Name);

                if (param != null)
                {
                    ModbusMultiIndexDefinition indexTag = _Tag as ModbusMultiIndexDefinition;

                    ElementDefinition dataItemElement = indexTag.GetElement("DataItem") as ElementDefinition; // TagCommand has name of element found in ModbusIndexTag.
                    if (dataItemElement == null)
                    {
                        // Only the command name is logged; the item then gets no result and status
                        // keeps its earlier value.
                        _Log.Error(Name);
                    }

                    if (dataItemElement != null)
                    {
                        // command definition for Elements found in ModbusIndexTag -> The child
                        ModbusCommandDefinition comDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(dataItemElement.Value);

                        ElementDefinition readItemElement = comDef.GetElement("ReadItem") as ElementDefinition;

                        ElementDefinition writeRowElement = comDef.GetElement("WriteRowItem") as ElementDefinition;
                        ElementDefinition writeColumnElement = comDef.GetElement("WriteColumnItem") as ElementDefinition;

                        // Each element's Value is a data item name that the configuration resolves
                        // to a definition; only the Name of these definitions is used below.
                        ModbusCommandDefinition readComDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(readItemElement.Value);
                        ModbusCommandDefinition rowComDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(writeRowElement.Value);
                        ModbusCommandDefinition colComDef = (ModbusCommandDefinition)_Configuration.GetDataItemDefinition(writeColumnElement.Value);

                        ItemValueCollection itemValueList = new ItemValueCollection();
                        // Row and column go out in a single write call, and the read happens only
                        // if that call's overall status is good.
                        itemValueList.Add(new ItemValue(rowComDef.Name, indexTag.Row));
                        // For example, with Row 3 and Column 5 the row item receives 3 and the
                        // column item receives 5, and the following read returns the cell they
                        // select.
                        itemValueList.Add(new ItemValue(colComDef.Name, indexTag.Column));

                        ItemResultCollection results = null;
                        DiagnosticInfoCollection writeDiagnostics = null;

                        ItemValueResult result = null;
                        DiagnosticInfo diagnosticInfo = null;

                        status = _EthernetIPDataSource.Write(context, itemValueList, out results, out writeDiagnostics);

                        if(StatusCode.IsGood(status))
                        {
                            // A failed write adds no result for this item; the write status is
                            // returned.
                            status = _EthernetIPDataSource.Read(context, new Item(readComDef.Name), out result, out diagnosticInfo);

                            // The value is stored under the requested parameter's name rather than
                            // the read item's name, and it carries the read status.
                            if (result != null)
                            {
                                // respone refresh.
                                ItemValueResult iresult = new ItemValueResult();
                                iresult.Name = param.Name;
                                iresult.Value = result.Value;
                                iresult.StatusCode = status;
                                values.Add(iresult);
                            }
                        }
                    }
                }
            }
            // This is the status of the last write or read in the loop, or Good if nothing was
            // sent. An earlier item's failure can therefore be hidden by a later item's success.
            return status;
        }
    }
}
