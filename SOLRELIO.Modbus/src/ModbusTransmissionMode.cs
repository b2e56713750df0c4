namespace SOLRELIO.Modbus
{
    public class ModbusTransmissionMode
    {
        /// <summary>
        /// These are static readonly values and not constants, so they are read at run time and
        /// cannot be used in a switch case.
        /// </summary>
        public static readonly int Rtu = 0;
        public static readonly int Ascii = 1;
    }
    public class ModbusFunctionCode
    {
        public const byte ReadCoils = 0x01; // FC 1 to read the coils. Value = 1byte
        public const byte ReadDiscreteInputs = 0x02; // FC 2 to read the discrete inputs. Value = 1byte
        public const byte ReadHoldingRegisters = 0x03; // FC 3 to read the holding register. Value = 2byte
        public const byte ReadInputRegisters = 0x04; // FC 4 to read the input register. Value = 2byte
        public const byte WriteSingleCoil = 0x05; // FC 5 to write a single coil (0x05). Value = 1byte
        public const byte WriteSingleRegister = 0x06; // FC 6 to write a single register (0x06).  Value = 2byte
        public const byte ReadExceptionStatus = 0x07; //FC 7 to read the exception status (0x07).
        public const byte Diagnostics = 0x08; //FC 8 for diagnostics (0x08)
        public const byte WriteMultipleCoils = 0x0F; //FC 15 to write multiple coils (0x0F). 
        public const byte WriteMultipleRegisters = 0x10; // FC 16 to write multiple registers (0x10). 
        public const byte ReadWriteMultipleRegister = 0x17; //FC 23 to read and write to multiple registers (0x17).  Value = 2byte
        /// <summary>
        /// 0xFF is outside the function code values listed here and marks an invalid command.
        /// </summary>
        public const byte Error = 0xFF; // Invalid modbus command.
    }
}
