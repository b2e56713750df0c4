/*
 * Writes IPv4 addresses to Modbus registers over EthernetIP, spreading the octets across 16-bit
 * registers. Written parameters receive their packed address bytes. Unwritten ones are read back
 * from the data source to keep their current values, and then ExecuteCommand sends the request.
 */
using System;
using System.Net;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
	internal class ModbusIPAddressWriteCommand : ModbusWriteCommand
	{
		public ModbusIPAddressWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
			: base(dataSource, tag, config, channel, logger)
		{
			IsWriteCommand = true;
		}

		/// <summary>
		/// Wraps the single item in a collection and delegates to the collection overload. It
		/// returns the first result and the first diagnostic, or null when those collections are
		/// empty.
		/// </summary>
		public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
			StatusCode returnValue = StatusCode.Good;
			result = null;
			diagnosticInfo = null;
			ItemValueCollection itemValueCollection = new ItemValueCollection();
			ItemResultCollection resultCollection = new ItemResultCollection();
			DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
			itemValueCollection.Add(itemToWrite);
			StatusCode status = Write(context, itemValueCollection, out resultCollection, out diagnostics);
			if (resultCollection != null && resultCollection.Count > 0)
			{
				result = resultCollection[0];
			}
			if (diagnostics != null && diagnostics.Count > 0)
			{
				diagnosticInfo = diagnostics[0];
			}
			return status;
		}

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
			foreach (Parameter param in _Request)
			{
				object writeValue = null;
				IParameter parameter = null;
				if (itemsToWrite.Contains(param.Name))
				{
					writeValue = itemsToWrite[param.Name].Value;
					// Find returns the parameter with the same name, and that parameter's value is
					// the one replaced below.
					parameter = _Request.Find((IParameter x) => x.Name == param.Name);
				}
				else
				{
					parameter = _Request.Find((IParameter x) => x.Name == param.Name);
					itemCollection.Add(new Item(new ItemIdentifier(param.Name)));
				}
				if (writeValue != null && IPAddress.TryParse(writeValue.ToString(), out var address))
				{
					byte[] addressBytes = address.GetAddressBytes();
					byte[] value = new byte[8]
					{
						0,
						addressBytes[0],
						0,
						addressBytes[1],
						0,
						addressBytes[2],
						0,
						addressBytes[3]
					};
					parameter.Value = value;
				}
			}
			if (itemCollection.Count > 0)
			{
				ItemValueResultCollection values = null;
				DiagnosticInfoCollection readDiagnostics = null;
				// A failed read leaves unwritten parameters with their previous values, and
				// ExecuteCommand runs either way.
				if (StatusCode.IsGood(_EthernetIPDataSource.Read(context, itemCollection, out values, out readDiagnostics)))
				{
					foreach (Parameter request in _Request)
					{
						if (values.Contains(request.Name))
						{
							request.Value = values[request.Name].Value;
						}
					}
				}
			}
			return ExecuteCommand();
		}
	}
}
