/*
 * Numeric error codes for serial port write, read, not-open and control I/O failures.
 */
namespace SOLRELIO.Modbus
{
    public class SerialPortErrors
    {
        public static readonly int BadWriteFailed = 1000;
        public static readonly int BadReadFailed = 1001;
        public static readonly int SerialPortNotOpen = 1002;
        public static readonly int ControlIOFailed = 0x4;
    }
}
