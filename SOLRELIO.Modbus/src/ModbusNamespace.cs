/*
 * Holds two groups of numeric identifiers. Namespace gives three namespace numbers, and
 * ModbusErrors gives error codes covering device lookup, timeouts, request framing, missing
 * parsers, builders, converters and handlers, and insufficient data.
 */
using SOLRELIO.Common;
namespace SOLRELIO.Modbus
{
    public class Namespace
    {
        public static readonly int FDA = 10;
        public static readonly int Modbus = 2;
        public static readonly int Connection = 4;
    }


    /// <summary>
    /// The codes are static readonly int fields rather than constants, so they are read at run
    /// time. Most are small hexadecimal values, while DeviceNotFound and BadTimeout are 1010 and
    /// 1011.
    /// </summary>
    public class ModbusErrors
    {
        public static readonly int DeviceNotFound = 1010;
        public static readonly int ModbusTimeOut = 0x1;
        public static readonly int InvalidRtuRequest = 0x3;
        public static readonly int InvalidAsciiRequest = 0x4;
        public static readonly int InvalidFunctionCode = 0x5;
        public static readonly int FrameParserNotFound = 0x6;
        public static readonly int QueryBuilderNotFound = 0x7;
        public static readonly int DeviceToHostConverterNotFound = 0x8;
        public static readonly int HostToDeviceConverterNotFound = 0x9;
        public static readonly int DataSourceNotFound = 0xA;
        public static readonly int DeviceConfigurationNotFound = 0xb;
        public static readonly int BadTimeout = 1011;
        public static readonly int NoDataReceived = 0xD;
        public static readonly int DeviceFinderNotFound = 0xE;
        public static readonly int ReadHandlerNotDefined= 0xF;
        public static readonly int WriteHandlerNotDefined = 0x10;
        public static readonly int BadInsufficientData = 0x11;
    }

}
