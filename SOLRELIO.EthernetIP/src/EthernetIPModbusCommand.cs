/*
 * Builds and decodes the data block for one Modbus-style register or coil access carried by the
 * EthernetIP command classes. Pack writes a 4-byte header holding the zero-based start address and
 * a count, followed on writes by the value encoded by PackUtil.PackCIP. Unpack skips a 2-byte
 * header and decodes the first response parameter with PackUtil.UnpackCIP, and both take the byte
 * order for Float and Double values from the configuration. The small definition classes only
 * preset read and write command names, some adding an index or bit position read from
 * configuration.
 */
using System;
using System.Text;
using SOLRELIO;
using NLog;
using Logger = NLog.Logger;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using System.Net.Sockets;
using SOLRELIO.Common;

namespace SOLRELIO.EthernetIP
{
    public class EthernetIPModbusCommand : EthernetIPCommand
    {
        public EthernetIPModbusCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // The parameter collections are built once here and reused by every Pack and Unpack
            // call on this command.
            IsWriteCommand = false;
            _Response = GetResponseParameterCollection();
            _Request = GetRequestParameterCollection();
        }

        /// <summary>
        /// Packs in read mode, so the buffer holds the 4-byte address and count header and no data.
        /// </summary>
        public override byte[] Pack()
        {
            return Pack(ActionMode.Read);
        }

        /// <summary>
        /// Only the first request parameter is used. Bytes 0-1 hold StartAddress minus 1, and bytes
        /// 2-3 hold the count: the raw Length for coils and input bits, otherwise Length halved and
        /// rounded up, so a 5-byte register value gives 3. A StartAddress below 1 makes
        /// Convert.ToUInt16 throw OverflowException.
        /// </summary>
        protected virtual byte [] Pack(ActionMode action)
        {
            if (_Request == null || _Request.Count == 0)
            {
                _Log.Debug("EthernetIPCommand::Pack: Request is NULL. Returning Null.");
                return null;
            }
            
            int packLength = 0;
            int headerLength = 4;
            ModbusParameter mbp = _Request[0] as ModbusParameter;
            
            int locationAddress = mbp.StartAddress;
            if(action == ActionMode.Write)
                packLength = mbp.Length;

            byte[] packedData = new byte[packLength + headerLength];
            // Int24 writes get one extra byte; for example, Length 3 gives 4 + 3 + 1 = 8 bytes.
            if(action == ActionMode.Write && mbp.DataType == "Int24")
                packedData = new byte[packLength + headerLength + 1];

            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(locationAddress - 1)), 0, packedData, 0, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(mbp.LocationType == LocationType.Coil || mbp.LocationType == LocationType.InputBit ? mbp.Length : Math.Ceiling((decimal)mbp.Length / 2))), 0, packedData, 2, 2);
            
            if (action == ActionMode.Write)
            {
                // Byte order defaults to 1; Float and Double take it from the value of the
                // configured FloatingPointByteOrder or DoublePrecisionOrder item.
                int byteOrder = 1;

                if (mbp.DataType == "Float")
                    byteOrder = Convert.ToInt32(_Configuration.GetReadCommandNameForItem("FloatingPointByteOrder").Value);
                else if (mbp.DataType == "Double")
                    byteOrder = Convert.ToInt32(_Configuration.GetReadCommandNameForItem("DoublePrecisionOrder").Value);

                byte[] data = PackUtil.PackCIP(mbp, _Log, byteOrder);
                Array.Copy(data, 0, packedData, headerLength, data.Length);
            }

            return packedData;
        }

        /// <summary>
        /// Reads only the first response parameter, whose bytes start at param.Index after a 2-byte
        /// header; for example, Index 0 and Length 4 need at least 6 bytes and copy bytes 2 to 5.
        /// If the buffer is too short, or decoding throws, param.Value is left unchanged and the
        /// method still returns true.
        /// </summary>
        public override bool Unpack(byte[] commandBuffer)
        {
            Guard.CollectionNotNullOrEmpty(commandBuffer, "commandBuffer");
            bool result = true;
            int headerLength = 2;

            if (_Response.Count > 0)
            {
                ModbusParameter param = _Response[0] as ModbusParameter;
                byte[] paramData = new byte[param.Length];
                if ((commandBuffer.Length) >= (param.Index + headerLength + param.Length))
                {
                    try
                    {
                        Array.Copy(commandBuffer, param.Index + headerLength, paramData, 0, param.Length);

                        int byteOrder = 1;

                        if (param.DataType == "Float")
                            byteOrder = Convert.ToInt32(_Configuration.GetReadCommandNameForItem("FloatingPointByteOrder").Value);
                        else if (param.DataType == "Double")
                            byteOrder = Convert.ToInt32(_Configuration.GetReadCommandNameForItem("DoublePrecisionOrder").Value);

                        object response = PackUtil.UnpackCIP(paramData, param, _Log, byteOrder);
                        param.Value = response;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return result;
        }
    }

    class ModbusIPAddressCommandDefinition : ModbusCommandDefinition
    {
        public ModbusIPAddressCommandDefinition()
        {
            ReadCommand = "ModbusIPAddressReadCommand";
            WriteCommand = "ModbusIPAddressWriteCommand";
        }
    }

    class ModbusRawCommandDefinition : ModbusCommandDefinition
    {
        public ModbusRawCommandDefinition()
        {
            ReadCommand = "ModbusRawReadCommand";
            WriteCommand = "ModbusRawWriteCommand";
        }
    }

    class ModbusAlertSeverityCommandDefinition : ModbusCommandDefinition
    {
        public ModbusAlertSeverityCommandDefinition()
        {
            ReadCommand = "ModbusAlertSeverityReadCommand";
            WriteCommand = "ModbusAlertSeverityWriteCommand";
        }
    }

    class ModbusIndexCommandDefinition : ModbusCommandDefinition
    {
        [ConfigXMLField("index")]
        public int Index
        {
            get;
            set;
        }

        public ModbusIndexCommandDefinition()
        {
            ReadCommand = "ModbusIndexedReadCommand";
            WriteCommand = "ModbusIndexedWriteCommand";
        }
    }

    class ModbusDeviceStatusCommandDefinition : ModbusCommandDefinition
    {
        [ConfigXMLField("index")]
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Sets only ReadCommand, so WriteCommand keeps the base constructor's ModbusWriteCommand,
        /// since the base constructor runs first.
        /// </summary>
        public ModbusDeviceStatusCommandDefinition()
        {
            ReadCommand = "DeviceStatusReadCommand";
        }
    }
    
    class ModbusBitIndexCommandDefinition : ModbusCommandDefinition
    {
        [ConfigXMLField("bitPosition")]
        public int BitPosition
        {
            get;
            set;
        }

        public ModbusBitIndexCommandDefinition()
        {
            ReadCommand = "ModbusBitIndexReadCommand";
            WriteCommand = "ModbusBitIndexWriteCommand";
        }
    }
}
