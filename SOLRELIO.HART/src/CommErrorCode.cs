/*
 * Byte codes for HART command results, in two groups: communication error codes, which all have
 * the high bit 0x80 set, and command response codes below 0x80. The fields are static readonly
 * rather than const, so they cannot be used as switch case labels.
 */
namespace SOLRELIO.HART
{
    /// <summary>
    /// error codes for excetion generating with commands results
    /// </summary>
    class CommErrorCode
    {
        /// <summary>
        /// Each COM_ERR value is 0x80 plus one bit of its own, for example 0x88 = 0x80 | 0x08 and
        /// 0xC0 = 0x80 | 0x40.
        /// </summary>
        public static readonly byte COMMUNICATION_ERROR = 0x80;
        public static readonly byte COM_ERR_UNDEFINED = 0x81;
        public static readonly byte COM_ERR_BUFFER_OVERFLOW = 0x82;
        public static readonly byte COM_ERR_RESERVED = 0x84;
        public static readonly byte COM_ERR_LONGITUD_PARITY = 0x88;
        public static readonly byte COM_ERR_FRAMING = 0x90;
        public static readonly byte COM_ERR_RCVR_OVERRUN = 0xA0;
        public static readonly byte COM_ERR_VERTICAL_PARITY = 0xC0;

        public static readonly byte ERR_NONE = 0x00;
        public static readonly byte ERR_INVALID_SELECTION = 0x02;
        public static readonly byte ERR_PARAMETER_TOO_LARGE = 0x03;
        public static readonly byte ERR_PARAMETER_TOO_SMALL = 0x04;
        public static readonly byte ERR_TOO_FEW_DATA_BYTES = 0x05;
        public static readonly byte ERR_XMTR_SPECIFIC = 0x06;
        public static readonly byte ERR_WRITE_PROTECTED = 0x07;
        public static readonly byte WARN_SET_NEAREST = 0x08;
        /// <summary>
        /// Written in decimal, so this equals 0x0B.
        /// </summary>
        public static readonly byte  MULTIDROP_MODE = 11;
        public static readonly byte ERR_ACCESS_RESTRICTED = 0x10;
        public static readonly byte ERR_BUSY = 0x20;
        public static readonly byte ERR_NO_COMMAND = 0x40;
    }
}
