/*
 * Writes alert severities into one Modbus register over EthernetIP, with each severity taking a
 * four-bit slot. Write reads the current values of all request parameters, sets the ignore item of
 * each written parameter, and then runs ExecuteCommand, which builds the packet through Pack. In
 * Pack the first request parameter describes the register and each later parameter is one nibble
 * inside it.
 */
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
	internal class ModbusAlertSeverityWriteCommand : EthernetIPModbusCommand
	{
		public ModbusAlertSeverityWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
			: base(dataSource, tag, config, channel, logger)
		{
			IsWriteCommand = true;
		}

		/// <summary>
		/// When the read succeeds, the status returned comes from ExecuteCommand. Otherwise it is
		/// the failing read status.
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
				itemCollection.Add(new Item(new ItemIdentifier(request.Name)));
			}
			if (itemCollection.Count > 0)
			{
				ItemValueResultCollection values = null;
				DiagnosticInfoCollection readDiagnostics = null;
				// The read supplies current values, so parameters that are not written keep their
				// existing severity in the packed register.
				statusCode = _EthernetIPDataSource.Read(context, itemCollection, out values, out readDiagnostics);
				if (StatusCode.IsGood(statusCode))
				{
					ItemValueCollection itemValueCollection = new ItemValueCollection();
					foreach (ModbusParameter request in _Request)
					{
						if (values.Contains(request.Name))
						{
							request.Value = values[request.Name].Value;
							if (itemsToWrite.Contains(request.Name))
							{
								// A severity of 0 writes 1 to the ignore item, and any other
								// severity writes 0. Writing 3, for example, sets the ignore item
								// to 0 and packs 3.
								if (System.Convert.ToInt16(itemsToWrite[request.Name].Value) == 0)
								{
									itemValueCollection.Add(new ItemValue(request.IgnoreItem, 1));
								}
								else
								{
									itemValueCollection.Add(new ItemValue(request.IgnoreItem, 0));
								}
								request.Value = itemsToWrite[request.Name].Value;
							}
						}
					}
					if (itemValueCollection.Count > 0)
					{
						ItemResultCollection results = null;
						DiagnosticInfoCollection writeDiagnostics = null;
						statusCode = _EthernetIPDataSource.Write(context, itemValueCollection, out results, out writeDiagnostics);
					}
					statusCode = ExecuteCommand();
				}
			}
			return statusCode;
		}

		/// <summary>
		/// Gathers the ignore items of all response parameters except the first, which stands for
		/// the whole register.
		/// </summary>
		private ItemCollection GetIgnoreItemCollection()
		{
			ItemCollection itemCollection = new ItemCollection();
			bool isFirst = true;
			foreach (ModbusParameter item in _Response)
			{
				if (isFirst)
				{
					isFirst = false;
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
			// The packet starts with the zero-based start address and the register or bit count,
			// both as UInt16 values in platform byte order, followed by Length data bytes.
			int headerLength = 4;
			ModbusParameter modbusParameter = _Request[0] as ModbusParameter;
			int startAddress = modbusParameter.StartAddress;
			byte[] packet = new byte[modbusParameter.Length + headerLength];
			System.Array.Copy(System.BitConverter.GetBytes(System.Convert.ToUInt16(startAddress - 1)), 0, packet, 0, 2);
			// Bit locations send Length as the count. Register locations round Length bytes up to
			// 16-bit registers, so a Length of 5 gives 3.
			System.Array.Copy(System.BitConverter.GetBytes(System.Convert.ToUInt16((modbusParameter.LocationType == LocationType.CoilOutputBit || modbusParameter.LocationType == LocationType.InputBit) ? modbusParameter.Length : ((int)System.Math.Ceiling((decimal)modbusParameter.Length / 2m)))), 0, packet, 2, 2);
			byte[] registerBytes = PackUtil.PackCIP(modbusParameter, _Log, 1);
			bool firstSkipped = false;
			byte[] packedBytes = new byte[modbusParameter.Length];
			Array.Copy(registerBytes, packedBytes, Math.Min(registerBytes.Length, packedBytes.Length));
			foreach (ModbusParameter request in _Request)
			{
				if (!firstSkipped)
				{
					firstSkipped = true;
					continue;
				}
				// MaskValue is a bit offset: MaskValue 12 gives byte 1 and shift 4, which keeps
				// that byte's low nibble. An offset that is a multiple of 8 keeps the high nibble
				// and fills the low one.
				int byteIndex = Convert.ToUInt16(request.MaskValue / 8);
				int keptBits = registerBytes[byteIndex];
				if (request.MaskValue % 8 == 0)
				{
					keptBits &= 0xF0;
				}
				else
				{
					keptBits &= 0xF;
				}
				ushort severity = Convert.ToUInt16(request.Value);
				// Updating both arrays lets a later parameter in the same byte keep this nibble. A
				// shifted severity above 255 makes Convert.ToByte throw.
				registerBytes[byteIndex] = (packedBytes[byteIndex] = Convert.ToByte(keptBits | (severity << request.MaskValue % 8)));
			}
			Array.Copy(packedBytes, 0, packet, headerLength, packedBytes.Length);
			return packet;
		}
	}
}
