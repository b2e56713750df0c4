namespace SOLRELIO.Common
{
    /// <summary>
    /// Defines Network Connection types.
    /// </summary>
    public class ConnectionType
    {
        #region Connection Types

        /// <summary>
        /// RTU.
        /// </summary>
        public const string RTU = "solrelio.modbus.serial.rtu";

        /// <summary>
        /// RTUSLAVE.
        /// </summary>
        public const string RTUSLAVE = "solrelio.modbus.serial.rtuSlave";

        /// <summary>
        /// TCP.
        /// </summary>
        public const string TCP = "solrelio.modbus.serial.tcp";

        /// <summary>
        /// ASCII.
        /// </summary>
        public const string ASCII = "solrelio.modbus.serial.ascii";

        /// <summary>
        /// BEL202.
        /// </summary>
        public const string BEL202 = "solrelio.hart.serial.bel202";

        /// <summary>
        /// RS485.
        /// </summary>
        public const string RS485 = "solrelio.hart.serial.rs485";

        /// <summary>
        /// NIFF.
        /// </summary>
        public const string NIFF = "solrelio.ni.ff";

        /// <summary>
        /// MTKS Multiplexer connection.
        /// </summary>
        public const string MTLMUX = "solrelio.multiplexer.rs485";

        /// <summary>
        /// AMS.
        /// </summary>
        public const string AMS = "solrelio.ams";

        /// <summary>
        /// HARTDTM.
        /// </summary>
        public const string HARTDTM = "solrelio.dtm.hart";

        /// <summary>
        /// FFDTM.
        /// </summary>
        public const string FFDTM = "solrelio.dtm.ff";

        /// <summary>
        /// Bluetooth.
        /// </summary>
        public const string Bluetooth = "solrelio.bluetooth";

        /// <summary>
        /// OFFLINE.
        /// </summary>
        public const string OFFLINE = "solrelio.modbus.serial.offline";

        /// <summary>
        /// SIMULATON.
        /// </summary>
        public const string SIMULATON = "solrelio.simulation";

        #endregion
    }

    // End of file ConnectionType.cs
}
