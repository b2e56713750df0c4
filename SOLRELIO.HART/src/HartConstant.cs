namespace SOLRELIO.HART
{
    /// <summary>
    /// Sizes of the fields of a HART frame and the address bits HartFrame reads and sets.
    /// The first address byte carries the master bit (bit 7) and the burst mode bit (bit 6): in a
    /// short address that is the whole address, in a long (5-byte) address it is the top byte.
    /// </summary>
    public static class HartConstant
    {
        public const int _DELIMITER_LENGTH = 1;
        public const int _SHORT_ADDRESS_LENGTH = 1;
        public const int _LONG_ADDRESS_LENGTH = 5;
        public const int _COMMAND_LENGTH = 1;
        public const int _BYTE_COUNTE_LENGTH = 1;
        public const int _CHECKSUM_LENGTH = 1;

        public const long _IS_PRIMARY_MASTER_SHORT = 0x80;
        public const long _IS_BURST_MODE_SHORT = 0x40;
        public const long _IS_PRIMARY_MASTER_LONG = 0x8000000000;
        public const long _IS_BURST_MODE_LONG = 0x4000000000;
    }
}
