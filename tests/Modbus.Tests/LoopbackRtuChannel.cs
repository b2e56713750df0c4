using SOLRELIO.Common;
using SOLRELIO.Modbus;
using SOLRELIO.Util;

namespace Modbus.Tests
{
    /// <summary>
    /// The RTU channel on a loopback line in place of the Win32 serial port that Connect opens.
    /// </summary>
    internal sealed class LoopbackRtuChannel : ModbusSerialRTUChannel
    {
        private readonly ISerialPort _Loopback;

        public LoopbackRtuChannel(ISerialPort loopback, ILogger logger)
            : base(logger)
        {
            _Loopback = loopback;
        }

        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            _SerialPort = _Loopback;
            Startup();
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            return diagnosticInfo.StatusCode;
        }
    }
}
