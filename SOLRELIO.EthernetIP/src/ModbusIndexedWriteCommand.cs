/*
 * Writes a value to an indexed Modbus data item in two steps through the data source: first the
 * index, then the value. The tag's DataItem element names a definition whose WriteItem receives
 * the index and whose ReadItem receives the value. This command does not build a packet itself.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
	public class ModbusIndexedWriteCommand : ModbusWriteCommand
	{
		public ModbusIndexedWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
			: base(dataSource, tag, config, channel, logger)
		{
		}

		/// <summary>
		/// Runs once for each request parameter present in the written items. The returned status
		/// is that of the last write, and it stays Good when the tag has no DataItem element.
		/// </summary>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
			StatusCode statusCode = StatusCode.Good;
			resultCollection = new ItemResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();
			foreach (ItemValue itemValue in itemsToWrite)
			{
				resultCollection.Add(new ItemResult(new ItemIdentifier(itemValue.Name)));
			}
			ItemCollection itemCollection = new ItemCollection();
			foreach (Parameter request in _Request)
			{
				if (itemsToWrite.Contains(request.Name))
				{
					ModbusIndexCommandDefinition modbusIndexCommandDefinition = _Tag as ModbusIndexCommandDefinition;
					if ((modbusIndexCommandDefinition.GetElement("DataItem") as ElementDefinition) != null)
					{
						ModbusCommandDefinition dataItemDefinition = _Configuration.GetDataItemDefinition((modbusIndexCommandDefinition.GetElement("DataItem") as ElementDefinition).Value);
						ElementDefinition readItemElement = dataItemDefinition.GetElement("ReadItem") as ElementDefinition;
						ElementDefinition writeItemElement = dataItemDefinition.GetElement("WriteItem") as ElementDefinition;
						ModbusCommandDefinition readItemDefinition = _Configuration.GetDataItemDefinition(readItemElement.Value);
						// The index comes from the tag definition, not from the written items.
						ItemValue indexToWrite = new ItemValue(_Configuration.GetDataItemDefinition(writeItemElement.Value).Name, modbusIndexCommandDefinition.Index);
						ItemResult result = null;
						DiagnosticInfo writeDiagnostic = null;
						statusCode = ((DataSource)_EthernetIPDataSource).Write(context, indexToWrite, out result, out writeDiagnostic);
						// The value is written only when the index write's result is good, so a
						// failed index write also skips the value.
						if (StatusCode.IsGood(result.StatusCode))
						{
							ItemValue valueToWrite = new ItemValue(readItemDefinition.Name, itemsToWrite[request.Name].Value);
							statusCode = ((DataSource)_EthernetIPDataSource).Write(context, valueToWrite, out result, out writeDiagnostic);
						}
					}
				}
			}
			return statusCode;
		}
	}
}
