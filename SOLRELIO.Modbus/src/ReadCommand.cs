/*
 * Reads items in two phases. GetReadCommandParameters maps the requested item names, through the
 * device configuration, to Modbus items without duplicates, and the raw results for those items
 * are handed in through SetReadResult. Read then matches each requested item to a stored result by
 * tag name. It converts the result's bytes to a host value with the device-to-host converter named
 * by the tag. Read returns one result and one diagnostic per requested item, in request order.
 */
using System;
using System.Linq;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using System.IO;

namespace SOLRELIO.Modbus
{
    public class ReadCommand : Command,
        IReadCommand
    {
        protected IModbusDataSource _DataSource;
        /// <summary>
        /// A single instance reused by every call. Each GetReadCommandParameters call clears it, so
        /// a list returned earlier changes under whoever holds it.
        /// </summary>
        protected ModbusItemCollection _ReadCommandParameters;
        protected DiagnosticInfoCollection _ReadDiagInfoCollection;
        /// <summary>
        /// Read queries this collection directly, so SetReadResult has to be called before Read.
        /// </summary>
        protected ModbusItemValueResultCollection _modbusItemResultCollection;

        public ReadCommand(IModbusDataSource dataSource, ILogger logger)
            : base(logger)
        {
            _DataSource = dataSource;
            _ReadCommandParameters = new ModbusItemCollection();
        }

        public virtual ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // Items whose Tag matches one already added are skipped, so two names that resolve to
            // the same tag produce one Modbus item.
            _ReadCommandParameters.Clear();
            foreach (Item item in itemsToRead)
            {
                // A name that fails to resolve is logged and skipped, so the returned list can be
                // shorter than the request.
                try
                {
                    ModbusCommandDefinition def =
                        _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name);
                    ModbusItem parameter = new ModbusItem(def);
                    if (_ReadCommandParameters.Find(p => p.Tag == parameter.Tag) == null)
                        _ReadCommandParameters.Add(parameter);
                }
                catch (ConfigurationException configEx)
                {
                    _Log.Exception("Error while Configuring in GetReadCommandParameters", configEx);
                }
                catch (Exception ex)
                {
                    _Log.Exception("Excpetion Captured in GetReadCommandParameters", ex);
                }
            }
            return _ReadCommandParameters;
        }

        public void SetReadResult(ModbusItemValueResultCollection modbusResultcollection, DiagnosticInfoCollection readDiagInfoCollection)
        {
            // Keeps the given collections by reference for the next Read.
            _modbusItemResultCollection = modbusResultcollection;
            _ReadDiagInfoCollection = readDiagInfoCollection;
        }

        public virtual StatusCode Read(OperationContext context,
            Item itemToRead,
            out ItemValueResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            var status = StatusCode.Bad;
            ItemValueResultCollection resultCollection= null;
            DiagnosticInfoCollection diagnosticInfoCollection=null;
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(itemToRead);
            // Element 0 is taken even on a failed status, because the collection overload fills an
            // entry for its one item unless it throws.
            status = Read(context, itemCollection, out resultCollection, out diagnosticInfoCollection);
            if (!StatusCode.IsGood(status))
            {
                _Log.Error(String.Format("ReadCommand::Read: Read item {0} is failed ",itemToRead.Name));                
            }
            result = resultCollection.ElementAt(0);
            diagnosticInfo = diagnosticInfoCollection.ElementAt(0);
            return status;
        }


        public virtual StatusCode Read(OperationContext context, 
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");            
            // Starts as Good and is replaced by each item status that StatusCode.IsError reports,
            // so the last failing item's code is returned; results Good, Bad, Good return Bad.
            StatusCode overAllStatus = StatusCode.Good;

            diagnosticInfoCollection = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult resultItem = null;
                // Starts as Bad, so an item whose lookup throws still gets a Bad diagnostic.
                DiagnosticInfo diagInfo = new DiagnosticInfo { StatusCode = StatusCode.Bad };
                try
                {                    
                    // With no stored result under this name, null is passed on, and
                    // GetItemValueResult turns it into a Bad result with no value.
                    var itemValueResult = _modbusItemResultCollection.Where(MD => MD.Tag.Name == itemToRead.Name).FirstOrDefault();
                    resultItem = GetItemValueResult(itemValueResult);
                    // Named after the item, so a caller finds it by name also without a stored
                    // result.
                    resultItem.Name = itemToRead.Name;
                    diagInfo.StatusCode = resultItem.StatusCode;
                    if (StatusCode.IsError(resultItem.StatusCode))
                    {
                        overAllStatus = resultItem.StatusCode;
                    }
                }
                catch (ConfigurationException received)
                {
                    diagInfo = received.DiagnosticInfo;
                    resultItem = new ItemValueResult { StatusCode = StatusCode.Bad.Code, Name = itemToRead.Name };
                    _Log.Exception("Error while Configuring:",received);
                }
                finally
                {
                    // Adds one entry per item even after a ConfigurationException, so values and
                    // diagnostics stay aligned with itemsToRead by index.
                    values.Add(resultItem);
                    diagnosticInfoCollection.Add(diagInfo);
                }
            }
            return overAllStatus;
        }

        protected virtual ItemValueResult GetItemValueResult(ModbusItemValueResult itemValueResult)
        {
            // The timestamp is the local time of conversion, not the time of the device read.
            var result = new ItemValueResult()
            {
                Timestamp = DateTime.Now,
                TimestampSpecified = true,
                QualitySpecified = false
            };
            if (itemValueResult == null)
            {
                result.StatusCode = StatusCode.Bad.Code;
            }
            else
            {
                result.Name = itemValueResult.Tag.Name;
                result.StatusCode = itemValueResult.StatusCode;
                // Only a byte[] value is converted; any other type gives a null Value, while the
                // status is still copied.
                var data = itemValueResult.Value == null ? null : itemValueResult.Value as byte[];
                result.Value = data != null ? GetHostValue(data, itemValueResult.Tag.DeviceToHostConverter) : null;
            }
            return result;
        }

        protected virtual object GetHostValue(byte[] data, string deviceToHostConverter)
        {
            // Looks up the converter by the name stored on the tag, lets it fill a new result
            // object, and returns only that object's Value.
            var converter = _DataSource.GetDeviceToHostConvertor(deviceToHostConverter);
            var values = new ModbusItemValueResult();
            if (data != null)
            {
                MemoryStream valuesStream = new MemoryStream(data);
                converter.Convert(valuesStream, ref values);
            }
            return values.Value;
        }
    }
}
