using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
	/// <summary>
	/// Writes alert severities packed into register bytes, and sets each alert's companion ignore
	/// item from whether its new severity is zero.
	/// </summary>
	internal class ModbusAlertSeverityWriteCommand : EthernetIPModbusCommand
	{
		public ModbusAlertSeverityWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
			: base(dataSource, tag, config, channel, logger)
		{
			IsWriteCommand = true;
		}

		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
			StatusCode statusCode = StatusCode.Good;
			resultCollection = new ItemResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();
			foreach (ItemValue itemValue in itemsToWrite)
			{
				ItemResult item = new ItemResult(new ItemIdentifier(itemValue.Name));
				resultCollection.Add(item);
			}
			ItemCollection itemCollection = new ItemCollection();
			foreach (Parameter request in _Request)
			{
				Parameter parameter = _Request.Find((IParameter x) => x.Name == request.Name);
				Item item2 = new Item(new ItemIdentifier(request.Name));
				itemCollection.Add(item2);
			}
			if (itemCollection.Count > 0)
			{
				ItemValueResultCollection values = null;
				DiagnosticInfoCollection diagnosticInfo2 = null;
				statusCode = _EthernetIPDataSource.Read(context, itemCollection, out values, out diagnosticInfo2);
				if (StatusCode.IsGood(statusCode))
				{
					ItemValueCollection itemValueCollection = new ItemValueCollection();
					foreach (ModbusParameter request2 in _Request)
					{
						if (values.Contains(request2.Name))
						{
							// Device values are loaded into every parameter first so severities
							// not being written are repacked unchanged.
							request2.Value = ((ItemValue)values[request2.Name]).Value;
							if (itemsToWrite.Contains(request2.Name))
							{
								// A severity of zero sets the ignore item to 1; any other value
								// sets it to 0.
								if (System.Convert.ToInt16(itemsToWrite[request2.Name].Value) == 0)
								{
									ItemValue item3 = new ItemValue(request2.IgnoreItem, 1);
									itemValueCollection.Add(item3);
								}
								else
								{
									ItemValue item4 = new ItemValue(request2.IgnoreItem, 0);
									itemValueCollection.Add(item4);
								}
								request2.Value = itemsToWrite[request2.Name].Value;
							}
						}
					}
					if (itemValueCollection.Count > 0)
					{
						ItemResultCollection results = null;
						DiagnosticInfoCollection diagnosticInfo3 = null;
						statusCode = _EthernetIPDataSource.Write(context, itemValueCollection, out results, out diagnosticInfo3);
					}
					// The packed command runs even when the ignore-item write fails, and its
					// status replaces that write's status.
					statusCode = ExecuteCommand();
				}
			}
			return statusCode;
		}

		/// <summary>
		/// Lists the ignore items of every response parameter except the first.
		/// </summary>
		private ItemCollection GetIgnoreItemCollection()
		{
			ItemCollection itemCollection = new ItemCollection();
			bool flag = true;
			foreach (ModbusParameter item in _Response)
			{
				if (flag)
				{
					flag = false;
					continue;
				}
				itemCollection.Add(new Item(item.IgnoreItem));
			}
			return itemCollection;
		}

		public override byte[] Pack()
		{
			if (_Request == null || _Request.Count == 0)
			{
				_Log.Debug("EthernetIPCommand::Pack: Request is NULL. Returning Null.");
				return null;
			}
			int num = 4;
			ModbusParameter modbusParameter = _Request[0] as ModbusParameter;
			int startAddress = modbusParameter.StartAddress;
			byte[] array = new byte[modbusParameter.Length + num];
			System.Array.Copy(System.BitConverter.GetBytes(System.Convert.ToUInt16(startAddress - 1)), 0, array, 0, 2);
			System.Array.Copy(System.BitConverter.GetBytes(System.Convert.ToUInt16((modbusParameter.LocationType == LocationType.CoilOutputBit || modbusParameter.LocationType == LocationType.InputBit) ? modbusParameter.Length : ((int)System.Math.Ceiling((decimal)modbusParameter.Length / new decimal(2))))), 0, array, 2, 2);
			// Current register bytes from the first parameter serve as the base that each severity
			// is merged into.
			byte[] array2 = PackUtil.PackCIP(modbusParameter, _Log, 1);
			bool skip = false;
			byte[] array3 = new byte[modbusParameter.Length];
			Array.Copy(array2, array3, Math.Min(array2.Length, array3.Length));
			foreach (ModbusParameter request in _Request)
			{
				// The first parameter only describes the block and is skipped; the remaining
				// parameters each carry one severity.
				if (!skip)
				{
					skip = true;
					continue;
				}
				// MaskValue is a bit offset: its byte is MaskValue / 8 and its shift is MaskValue
				// % 8, so MaskValue 12 means byte 1, shift 4.
				int num2 = Convert.ToUInt16(request.MaskValue / 8);
				int num3 = array2[num2];
				if (request.MaskValue % 8 == 0)
				{
					// An offset on a byte boundary replaces the low nibble and keeps the high one;
					// any other offset keeps the low nibble.
					num3 &= 0xF0;
				}
				else
				{
					num3 &= 0xF;
				}
				ushort num4 = Convert.ToUInt16(request.Value);
				// Convert.ToByte throws OverflowException if the shifted severity exceeds 255.
				array2[num2] = (array3[num2] = Convert.ToByte(num3 | (num4 << (int)request.MaskValue % 8)));
			}
			Array.Copy(array3, 0, array, num, array3.Length);
			return array;
		}
	}
}
