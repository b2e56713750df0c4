/*
 * Abstracts a serial port for Modbus traffic, with line settings named after Win32 DCB fields, a
 * read interval timeout, and raw byte reads and writes.
 */
namespace SOLRELIO.Modbus
{
    #region DCB class related enums

    /// <summary>
    /// Values match the Win32 DCB RTS control modes, though RtsControl itself takes a plain byte.
    /// </summary>
    public enum RTSControlFlows
    {
        disable = 0x00,
        enable = 0x01,
        handshake = 0x02,
        toggle = 0x03
    }
    #endregion // DCB class

    public interface ISerialPort
    {
        string FileName { get; }

        bool BeginCommStateUpdate();

        bool CompleteCommStateUpdate();

        uint BaudRate { get; set; }

        bool Binary { get; set; }

        bool ParityCheck { get; set; }

        bool Null { get; set; }

        byte RtsControl { get; set; }

        byte DtrControl { get; set; }

        byte ByteSize { get; set; }

        byte Parity { get; set; }

        byte StopBits { get; set; }

        /// <summary>
        /// Dtr and Rts are write-only, unlike DtrControl and RtsControl, which can also be read
        /// back.
        /// </summary>
        bool Dtr { set; }

        bool Rts { set; }

        void SetReadIntervalTimeout(uint ReadIntervalTimeout);

        int Read(byte[] buffer, int index, int count);

        int ReadBufferQueueLength();

        void Write(byte[] buffer, int offset, int count);

        void Close();
    }
}
