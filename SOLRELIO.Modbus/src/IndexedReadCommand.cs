/*
 * Reads an indexed value by first writing a selection to the device and then reading the selected
 * data. For each item, Read finds its index definition and follows its DataItem element to a
 * definition whose WriteItem and ReadItem elements name the write and read definitions. It writes
 * the write definition with the index, and only after a good write reads the read definition and
 * converts its bytes to a host value. The single-item Read wraps the item in a collection and
 * unwraps the first result.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using SOLRELIO.Data;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Configuration;


namespace SOLRELIO.Modbus
{
    public class IndexedReadCommand : ReadCommand
    {
      
        public IndexedReadCommand(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger) :  base(dataSource, logger)
        {
            
        }
        public override SOLRELIO.Common.StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(itemToRead);
            status = Read(context, itemCollection, out values, out diagnosticInfoCollection);

            // The collection Read adds one value and one diagnostic per item unless an exception
            // escapes, so ElementAt(0) finds this item's entries.
            result = values.ElementAt(0);
            diagnosticInfo = diagnosticInfoCollection.ElementAt(0);

            return status;
        }
        public override Common.StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out  DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Starts Bad and takes the status of the latest Write or Read, so items that never
            // reach Write leave it Bad and the last item that does decides it.
            StatusCode status = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            foreach (var item in itemsToRead) //normally just one in for indexed read
            {
                // Result and diagnostic start with code 5100, which remains when the definition
                // chain is missing.
                var diagInfo = new DiagnosticInfo(5100);
                ItemValueResult resultItem = new ItemValueResult(new ItemIdentifier(item.Name), 5100);
                resultItem.ClientHandle = item.ClientHandle;
                resultItem.ServerHandle = item.ServerHandle;

                try
                {
                    IndexCommandDefinition indexDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as IndexCommandDefinition;

                    //get the index element relative to the selected choice
                    // (none for a missing or wrongly typed definition, which keeps status 5100)

                    ElementDefinition def = indexDefinition == null ? null : indexDefinition.GetElement("DataItem") as ElementDefinition;

                    if (def ==null)
                    {
                        // Only the item name is logged; the item keeps the 5100 codes and no write
                        // or read is made.
                        _Log.Error(item.Name);
                    }
                    if (def != null)
                    {
                        //gets the write command definition with a hex supplied register..
                        var dataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(def.Value);

                        // Only ConfigurationException is caught below, so any other exception,
                        // such as one from a null element here, leaves Read before this item is
                        // added.
                        var readDef = dataItemDef.GetElement("ReadItem") as ElementDefinition;//dataItem:R.index(0043: {enable:true,port:512...}) 

                        var writeDef = dataItemDef.GetElement("WriteItem") as ElementDefinition;//dataItem:W.index(0093: {enable:true,port:512...}) 

                        var readItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(readDef.Value);

                        //MODBUS message command definition ---  this contains the read/write commands and will contain
                        // calls to the data converters

                        ModbusItemValue msgDef = new ModbusItemValue(_DataSource.ModbusConfiguration.GetDataItemDefinition(writeDef.Value), indexDefinition.Index);
                        //MODBUS message command result (filled via Write call)
                        ModbusItemResult msgResult = null;
                        ModbusItemValueResult readResult = null;

                        // The index travels in the ModbusItemValue; diagInfo is replaced by the
                        // write's diagnostic.
                        status = _DataSource.Write(context,msgDef, out msgResult, out diagInfo);

                        // The item's status comes from the write result, while the returned status
                        // is Write's return value.
                        resultItem.StatusCode = msgResult.StatusCode;


                        if (StatusCode.IsGood(resultItem.StatusCode))
                        {

                            // The read runs only after a good write; after a failed write the item
                            // keeps the write's status and gets no value or timestamp.
                            status = _DataSource.Read( context, new ModbusItem(readItemDef), out readResult, out diagInfo);


                            resultItem.Timestamp = DateTime.Now;
                            resultItem.TimestampSpecified = true;
                            resultItem.QualitySpecified = false;


                            if (readResult != null)
                            {
                                resultItem.StatusCode = readResult.StatusCode;



                                var data = readResult.Value == null ? null : readResult.Value as byte[];

                                // Bytes are turned into a host value with the converter named in
                                // the read definition; a null or non-byte value leaves Value null
                                // while keeping the read's status.
                                resultItem.Value = data != null ? GetHostValue(data, readItemDef.DeviceToHostConverter) : null;

                            }

                        }

                    }


                }
                catch (ConfigurationException e)
                {
                    _Log.Exception("Error while Configuring", e); 
                    // The item takes the exception's status and diagnostic and is still added
                    // below.
                    resultItem.StatusCode = e.StatusCode;
                    diagInfo = e.DiagnosticInfo;

                }
                values.Add(resultItem);
                diagnosticInfoCollection.Add(diagInfo);



            }
            return status;

        }



    }

}
