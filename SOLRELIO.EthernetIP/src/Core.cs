/*
 * Holds Modbus constants (transmission modes, function codes and exception codes) and
 * ModbusParameter, a Parameter extended with a start address, location type, ignore-item name and
 * mask value.
 */
using System;
using System.Text;
using SOLRELIO.Core;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Util;

namespace SOLRELIO.EthernetIP
{
    public class ModbusTransmissionMode
    {
        /// <summary>
        /// Plain integers rather than an enum: 0 is RTU and 1 is ASCII.
        /// </summary>
        public static readonly int Rtu = 0;
        public static readonly int Ascii = 1;
    }

    public class ModbusFunctionCode
    {
        /// <summary>
        /// Function code bytes as numbered in the Modbus application protocol; for example, 0x03
        /// reads holding registers and 0x10 writes multiple registers.
        /// </summary>
        public const byte ReadCoils = 0x01;
        public const byte ReadDiscreteInputs = 0x02;
        public const byte ReadHoldingRegisters = 0x03;
        public const byte ReadInputRegisters = 0x04;
        public const byte WriteSingleCoil = 0x05;
        public const byte WriteSingleRegister = 0x06;
        public const byte ReadExceptionStatus = 0x07;
        public const byte Diagnostics = 0x08;
        public const byte WriteMultipleCoils = 0x0F;
        public const byte WriteMultipleRegisters = 0x10;
        public const byte ReadWriteMultipleRegister = 0x17;
        public const byte Error = 0xFF;
    }

    public class ModbusExceptions
    {
        /// <summary>
        /// Exception numbers kept as static readonly bytes rather than constants, so they cannot be
        /// used in switch case labels.
        /// </summary>
        public static readonly Byte FunctionCodeNotSupported = 1;
        public static readonly Byte QuantityOfInputOutsideRange = 2;
        public static readonly Byte StartAddressOrQualityInputNotOK = 3;
        public static readonly Byte ReadDiscreateInputNotOK = 4;
    }

    public class ModbusParameter : Parameter
    {
        /// <summary>
        /// Addressing and masking settings carried beside the base Parameter's value fields.
        /// </summary>
        public int StartAddress { get; set; }
        public LocationType LocationType { get; set; }
        public string IgnoreItem { get; set; }
        public int MaskValue { get; set; }
    }
}
