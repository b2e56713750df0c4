/*
 * Writes individual bits of one Modbus register or coil block over EthernetIP. Write loads the
 * current values for the request parameters, overlays the written values and runs ExecuteCommand,
 * which packs the packet through Pack. Pack starts from the register's current bits, sets the bit
 * at each later parameter's Position and reorders the bytes of multi-register values.
 */
using System;
using System.Collections;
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
	public class ModbusBitIndexWriteCommand : ModbusWriteCommand
	{
		public ModbusBitIndexWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
			: base(dataSource, tag, config, channel, logger)
		{
			IsWriteCommand = true;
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
				itemCollection.Add(new Item(new ItemIdentifier(param.Name)));
			}
			if (itemCollection.Count > 0)
			{
				ItemValueResultCollection values = null;
				DiagnosticInfoCollection readDiagnostics = null;
				// If the read fails, no values are refreshed, but ExecuteCommand still runs with
				// the parameters' previous values.
				if (StatusCode.IsGood(_EthernetIPDataSource.Read(context, itemCollection, out values, out readDiagnostics)))
				{
					foreach (Parameter request in _Request)
					{
						if (values.Contains(request.Name))
						{
							request.Value = values[request.Name].Value;
						}
						if (itemsToWrite.Contains(request.Name))
						{
							request.Value = itemsToWrite[request.Name].Value;
						}
					}
				}
			}
			return ExecuteCommand();
		}

		public override byte[] Pack()
		{
			if (_Request == null || _Request.Count == 0)
			{
				_Log.Debug("EthernetIPCommand::Pack: Request is NULL. Returning Null.");
				return null;
			}
			// The header matches the alert severity command: the zero-based start address, then
			// Length for bit locations or Length rounded up to registers.
			int headerLength = 4;
			ModbusParameter modbusParameter = _Request[0] as ModbusParameter;
			int startAddress = modbusParameter.StartAddress;
			byte[] packet = new byte[modbusParameter.Length + headerLength];
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(startAddress - 1)), 0, packet, 0, 2);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16((modbusParameter.LocationType == LocationType.CoilOutputBit || modbusParameter.LocationType == LocationType.InputBit) ? modbusParameter.Length : ((int)Math.Ceiling((decimal)modbusParameter.Length / 2m)))), 0, packet, 2, 2);
			// Bits index the register bytes least-significant bit first, so Position 9 is bit 1 of
			// the second byte.
			BitArray bits = new BitArray(PackUtil.PackCIP(modbusParameter, _Log, 1));
			bool firstSkipped = false;
			foreach (ModbusParameter request in _Request)
			{
				if (!firstSkipped)
				{
					firstSkipped = true;
					continue;
				}
				// A parameter without a value leaves its bit as it was read from the register.
				if (request.Value != null)
				{
					bits[request.Position] = Convert.ToBoolean(request.Value);
				}
			}
			byte[] packedBytes = BitArrayToByteArray(bits, 0, bits.Length);
			// Values longer than one register are reversed and then byte-swapped in pairs, so a
			// 4-byte value [a,b,c,d] becomes [d,c,b,a] and then [c,d,a,b]. Values of one or two
			// bytes are copied unchanged.
			if (modbusParameter.Length > 2)
			{
				Array.Reverse(packedBytes);
			}
			byte[] swappedBytes = new byte[packedBytes.Length];
			for (int i = 0; i < packedBytes.Length; i++)
			{
				int targetIndex;
				if (modbusParameter.Length > 2)
				{
					targetIndex = ((i % 2 == 0) ? (i + 1) : (i - 1));
				}
				else
				{
					targetIndex = i;
				}
				swappedBytes[targetIndex] = packedBytes[i];
			}
			Array.Copy(swappedBytes, 0, packet, headerLength, swappedBytes.Length);
			return packet;
		}

		/// <summary>
		/// Builds bytes from bits, least-significant first. Pack passes a whole number of bytes
		/// starting at 0, so each group is 8 bits, and 16 bits give 2 bytes.
		/// </summary>
		private byte[] BitArrayToByteArray(BitArray bits, int startIndex, int count)
		{
			int groupSize = 8;
			if (count % 8 != 0)
			{
				groupSize++;
			}
			int byteCount = count / groupSize;
			if (count % groupSize > 0)
			{
				byteCount++;
			}
			byte[] bytes = new byte[byteCount];
			byte currentByte = 0;
			byte bitValue = 1;
			int byteIndex = 0;
			for (int i = startIndex; i - startIndex < count; i++)
			{
				if (bits[i])
				{
					currentByte += bitValue;
				}
				if ((i + 1) % groupSize == 0)
				{
					bytes[byteIndex] = currentByte;
					byteIndex++;
					currentByte = 0;
					bitValue = 1;
					continue;
				}
				bitValue *= 2;
			}
			return bytes;
		}
	}
}
