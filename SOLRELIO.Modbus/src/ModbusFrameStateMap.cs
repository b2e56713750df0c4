/*
 * Static table mapping a function code to the ordered frame states expected for it. It also holds
 * header and trailer patterns for RTU, ASCII and TCP framing, stored under keys above the byte
 * range. The static constructor fills the table once. GetEnumerator reads it and sends codes with
 * the exception bit set to a shared error pattern.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// A table of all supported function codes with list of expected states for each function code
    /// </summary>
    public class ModbusFrameStateMap: Dictionary<int,List<ModbusFrameState>>
    {

        #region general frame state patterns
 
        /// <summary>
        /// Keys from 0x100 up cannot clash with one-byte function codes, so the framing patterns
        /// share the table with function-code entries.
        /// </summary>
        public static readonly int GenericRtuStartPattern = 0x100;

        public static readonly int GenericAsciiStartPattern = 0x101;

        public static readonly int GenericAsciiEndPattern = 0x102;

        public static readonly int GenericTcpPattern = 0x103;
        #endregion

        /// <summary>
        /// One shared, writable instance. Several keys share the same list object, so changing one
        /// list changes every code mapped to it.
        /// </summary>
        public static readonly ModbusFrameStateMap _StateMap = new ModbusFrameStateMap();

        public static IEnumerator<ModbusFrameState> GetEnumerator(int functionCode)
        {
            if (_StateMap.ContainsKey(functionCode))
                return _StateMap[functionCode].GetEnumerator();
            // An unlisted code with bit 0x80 set is a Modbus exception response, such as 0x83 for
            // a failed holding-register read. It uses the error pattern stored under 0xFF.
            if ((functionCode & 0x80) == 0x80)
                return _StateMap[0xFF].GetEnumerator();
            // Any other unlisted code throws, so a new function code needs its own entry.
            throw new NotImplementedException("Function code " + Convert.ToInt32(functionCode) + " not implemeneted");
        }

        static ModbusFrameStateMap()
        {
            var singleByteSizedRespondPattern = new List<ModbusFrameState>(
            new [] {ModbusFrameState.ByteCount, ModbusFrameState.Data, ModbusFrameState.CheckByte}
            );
            var returnQueryDataPattern = new List<ModbusFrameState>(
            new[] {ModbusFrameState.Address, ModbusFrameState.Data, ModbusFrameState.CheckByte}
            );
            var errorResponsePattern = new List<ModbusFrameState>(
            new[] { ModbusFrameState.Exception, ModbusFrameState.Data, ModbusFrameState.CheckByte}
            );
            var forceMultipleCoilsPattern = new List<ModbusFrameState>(
            new[] { ModbusFrameState.Address, ModbusFrameState.RegisterCount, ModbusFrameState.CheckByte }
            );

            // Reads expect byte count, data and check. Single writes expect address, data and
            // check. Multiple writes expect address, register count and check.
            _StateMap[ModbusFunctionCode.ReadCoils] = singleByteSizedRespondPattern;
            _StateMap[ModbusFunctionCode.ReadDiscreteInputs] = singleByteSizedRespondPattern;
            _StateMap[ModbusFunctionCode.ReadHoldingRegisters] = singleByteSizedRespondPattern;
            _StateMap[ModbusFunctionCode.ReadInputRegisters] = singleByteSizedRespondPattern;
            _StateMap[ModbusFunctionCode.WriteSingleCoil] = returnQueryDataPattern;
            _StateMap[ModbusFunctionCode.WriteSingleRegister] = returnQueryDataPattern;
            _StateMap[ModbusFunctionCode.ReadExceptionStatus] = errorResponsePattern;
            _StateMap[ModbusFunctionCode.WriteMultipleCoils] = forceMultipleCoilsPattern;
            _StateMap[ModbusFunctionCode.WriteMultipleRegisters] = forceMultipleCoilsPattern;
            _StateMap[0xFF] = errorResponsePattern;

            var serialFrame = new List<ModbusFrameState>(
            new[] {ModbusFrameState.SlaveAddress, ModbusFrameState.FunctionCode}
            );

            var asciiFrame = new List<ModbusFrameState>(
            new[] { ModbusFrameState.Delimiter, ModbusFrameState.SlaveAddress, ModbusFrameState.FunctionCode }
            );

            var asciiTrailer = new List<ModbusFrameState>(
            new[] {ModbusFrameState.CRLF}
            );

            // The TCP header puts identifier, protocol and length states before slave address and
            // function code. The ASCII header adds a leading delimiter, and its trailer is a CRLF.
            var tcpRequestFrame = new List<ModbusFrameState>(
            new[] { ModbusFrameState.Identifier, ModbusFrameState.Protocol, ModbusFrameState.MessageLength, 
            ModbusFrameState.SlaveAddress, ModbusFrameState.FunctionCode }
            );
            _StateMap[GenericTcpPattern] = tcpRequestFrame;
            _StateMap[GenericRtuStartPattern] = serialFrame;
            _StateMap[GenericAsciiStartPattern] = asciiFrame;
            _StateMap[GenericAsciiEndPattern] = asciiTrailer;
        }
    }
}
