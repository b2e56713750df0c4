/*
 * Writes a value to a Modbus data item addressed by row and column. It first writes the tag's row
 * and column to their selector items and then writes the value to the read item. The item names
 * come from the definition referenced by the tag's DataItem element. Every write goes through the
 * data source, and this command builds no packet itself.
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
	public class ModbusMultiIndexedWriteCommand : ModbusWriteCommand
	{
		public ModbusMultiIndexedWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
			: base(dataSource, tag, config, channel, logger)
		{
		}

		/// <summary>
		/// Handles each request parameter present in the written items. The returned status is that
		/// of the last data source write, or Good when nothing was written.
		/// </summary>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
			StatusCode returnValue = StatusCode.Good;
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
					ModbusMultiIndexDefinition modbusMultiIndexDefinition = _Tag as ModbusMultiIndexDefinition;
					ElementDefinition dataItemElement = modbusMultiIndexDefinition.GetElement("DataItem") as ElementDefinition;
					if (dataItemElement == null)
					{
						// A missing DataItem element only logs the command's name, and this
						// parameter is then skipped.
						_Log.Error(base.Name);
					}
					if (dataItemElement != null)
					{
						ModbusCommandDefinition dataItemDefinition = _Configuration.GetDataItemDefinition(dataItemElement.Value);
						ElementDefinition readItemElement = dataItemDefinition.GetElement("ReadItem") as ElementDefinition;
						ElementDefinition writeRowElement = dataItemDefinition.GetElement("WriteRowItem") as ElementDefinition;
						ElementDefinition writeColumnElement = dataItemDefinition.GetElement("WriteColumnItem") as ElementDefinition;
						ModbusCommandDefinition readItemDefinition = _Configuration.GetDataItemDefinition(readItemElement.Value);
						ModbusCommandDefinition rowItemDefinition = _Configuration.GetDataItemDefinition(writeRowElement.Value);
						ModbusCommandDefinition columnItemDefinition = _Configuration.GetDataItemDefinition(writeColumnElement.Value);
						ItemValueCollection itemValueCollection = new ItemValueCollection();
						// Row and column go out together in one batch write, so both are set
						// before the value write.
						itemValueCollection.Add(new ItemValue(rowItemDefinition.Name, modbusMultiIndexDefinition.Row));
						itemValueCollection.Add(new ItemValue(columnItemDefinition.Name, modbusMultiIndexDefinition.Column));
						ItemResultCollection results = null;
						DiagnosticInfoCollection writeDiagnostics = null;
						returnValue = _EthernetIPDataSource.Write(context, itemValueCollection, out results, out writeDiagnostics);
						// The value is written only when the row and column write succeeds, so it
						// goes to the row and column just selected.
						if (StatusCode.IsGood(returnValue))
						{
							ItemValueCollection valueCollection = new ItemValueCollection();
							valueCollection.Add(new ItemValue(readItemDefinition.Name, itemsToWrite[request.Name].Value));
							returnValue = _EthernetIPDataSource.Write(context, valueCollection, out results, out writeDiagnostics);
						}
					}
				}
			}
			return returnValue;
		}
	}
}
