using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using SOLRELIO.Core;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Wraps a Win32 serial handle opened through CreateFileW; every member except the constructor,
    /// Close and the Purge and Cancel methods requires the handle to be open, and those pass
    /// whatever handle is held straight to the API.
    /// </summary>
    public class ModbusSerialPort : ISerialPort
    {
        /// <summary>
        /// Always carries the "\\.\" device prefix once the constructor has run, and is reset to
        /// null by Close.
        /// </summary>
        private string m_FileName;
        #region Com Setting
        public string FileName
        {
            get
            {
                return this.m_FileName;
            }
        }

        /// <summary>
        /// Time needed to transfer one character, in seconds.
        /// </summary>
        private float _CharacterTime;

        /// <summary>
        /// this variable is used to make sure that the multiple properties can be change but only the last one will actually be set.
        /// </summary>
        private int _CommStateUpdateLockCount;

        /// <summary>
        /// this is to determine that GetCommState need to be done even thought the _CommStateUpdateLockCount is not zero.
        /// </summary>
        private bool _CommStateDirty;

        /// <summary>
        /// port status
        /// </summary>
        public ModbusSerialPort.DCB _CommState;

        #region Baud Rate
        /// <summary>
        /// Specifies the baud rate at which the serial communication should operate.
        /// </summary>
        public uint BaudRate
        {
            get
            {
                return this._CommState.BaudRate;
            }
            set
            {
                this._CommState.BaudRate = value;
                // Marking the state dirty only records the change; nothing reaches the driver
                // until CompleteCommStateUpdate brings the lock count back to zero.
                this._CommStateDirty = true;
            }
        }
        #endregion

        #region Binary Mode
        /// <summary>
        /// Gets or sets a value indicating whether binary transfer is allowed.
        /// </summary>
        public bool Binary
        {
            get
            {
                return this._CommState.fBinary != 0U;
            }
            set
            {
                this._CommState.fBinary = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }
        #endregion

        #region Parity Mode
        /// <summary>
        /// Gets or sets a value indicating whether the parity checking is performed or not.
        /// </summary>
        public bool ParityCheck
        {
            get
            {
                return this._CommState.fParity != 0U;
            }
            set
            {
                this._CommState.fParity = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }
        #endregion

        #region CtsFlow?
        /// <summary>
        /// Gets or sets a value indicating whether or not the CTS is monitored for the output flow control.
        /// </summary>
        public bool OutxCtsFlow
        {
            get
            {
                return this._CommState.fOutxCtsFlow != 0U;
            }
            set
            {
                this._CommState.fOutxCtsFlow = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region DsrFlow?
        /// <summary>
        /// Gets or sets a value indicating whether or not the DSR is monitored for output flow control.
        /// </summary>
        public bool OutxDsrFlow
        {
            get
            {
                return this._CommState.fOutxDsrFlow != 0U;
            }
            set
            {
                this._CommState.fOutxDsrFlow = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region DtrControl
        /// <summary>
        /// Gets or sets the DTR flow control type.
        /// </summary>
        public byte DtrControl
        {
            get
            {
                // fDtrControl is a two-bit field, so the getter yields 0 to 3 and the cast to byte
                // loses nothing.
                return (byte)this._CommState.fDtrControl;
            }
            set
            {
                // The setter does not mask the value, so anything above 3 would spill into the
                // fDsrSensitivity and fTXContinueOnXoff bits of Flags.
                this._CommState.fDtrControl = value;
                this._CommStateDirty = true;
            }
        }
        #endregion

        #region OutX
        /// <summary>
        /// Gets or sets a value indicating whether XOn/XOff flow control is used during transmission.
        /// </summary>
        public bool OutX
        {
            get
            {
                return this._CommState.fOutX != 0U;
            }
            set
            {
                this._CommState.fOutX = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region InX
        /// <summary>
        /// Gets or sets a value indicating whether to stop transmitting if the buffer is full and continue to transmit when the buffer has room.
        /// </summary>
        public bool InX
        {
            get
            {
                return this._CommState.fInX != 0U;
            }
            set
            {
                this._CommState.fInX = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region Null
        /// <summary>
        /// Gets or sets a value indicating whether null bytes are discarded when received.
        /// </summary>
        public bool Null
        {
            get
            {
                return this._CommState.fNull != 0U;
            }
            set
            {
                this._CommState.fNull = (value ? 1U : 0U);
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region RtsControl
        /// <summary>
        /// Gets or sets the Request To Send (RTS) flow control type.
        /// </summary>
        public byte RtsControl
        {
            get
            {
                // fRtsControl is a two-bit field at bits 12 and 13, so the getter yields 0 to 3.
                return (byte)this._CommState.fRtsControl;
            }
            set
            {
                // The value is not masked, so anything above 3 would spill into the fAbortOnError
                // bit and beyond.
                this._CommState.fRtsControl = value;
                this._CommStateDirty = true;
            }
        }

        #endregion
        #region ByteSize
        /// <summary>
        /// Gets or sets the byte size of the serial port
        /// </summary>
        public byte ByteSize
        {
            get
            {
                return this._CommState.ByteSize;
            }
            set
            {
                this._CommState.ByteSize = value;
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region Parity
        /// <summary>
        /// Gets or sets the parity of the serial port
        /// </summary>
        public byte Parity
        {
            get
            {
                return this._CommState.Parity;
            }
            set
            {
                this._CommState.Parity = value;
                this._CommStateDirty = true;
            }
        }

        #endregion

        #region StopBits
        /// <summary>
        /// Gets or sets the stop bits of the serial port.
        /// </summary>
        public byte StopBits
        {
            get
            {
                return this._CommState.StopBits;
            }
            set
            {
                this._CommState.StopBits = value;
                this._CommStateDirty = true;
            }
        }

        #endregion

        #endregion
      
      


        #region IsClosed Command
        /// <summary>
        /// If the port is closed?
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // A zero handle counts as closed. ToInt32 on a 64-bit handle value above the int
                // range would throw an OverflowException rather than return.
                return m_FileHandle.ToInt32() <= 0;
            }
        }
        #endregion
        #region Device Control


        #region Dtr Control

        /// <summary>
        /// Sends the Dtr Control
        /// </summary>
        public bool Dtr
        {
            set
            {
                // Function codes 5 and 6 raise and clear DTR in the Win32 EscapeCommFunction API;
                // Win32Exception picks up the last error because the import sets SetLastError.
                if (!ModbusSerialPort.EscapeCommFunction(this.m_FileHandle, value ? 5U : 6U))
                {
                    throw new Win32Exception();
                }
            }
        }

        #endregion

        #region Rts Control
        /// <summary>
        /// Sends the Rts Control
        /// </summary>
        public bool Rts
        {
            set
            {
                // Function codes 3 and 4 raise and clear RTS in the Win32 EscapeCommFunction API.
                if (!ModbusSerialPort.EscapeCommFunction(this.m_FileHandle, value ? 3U : 4U))
                {
                    throw new Win32Exception();
                }
            }
        }

        #endregion
        #endregion


        #region Communication State control

        /// <summary>
        /// Opens a batch of setting changes; calls nest, and only the outermost call reads the
        /// current DCB from the driver, so property setters change a fresh copy rather than stale
        /// values.
        /// </summary>
        public bool BeginCommStateUpdate()
        {
            bool succeeded = true;

            if (this._CommStateUpdateLockCount == 0)
            {
                // Only the outermost call refreshes _CommState; nested calls keep whatever the
                // earlier calls have already changed.
                succeeded = ModbusSerialPort.GetCommState(this.m_FileHandle, ref this._CommState);

                if (succeeded)
                {
                    // The freshly read state is flagged dirty, so the matching Complete call
                    // always writes it back even when no property was set.
                    this._CommStateDirty = true;
                }
            }

            // The count rises even when GetCommState fails, so the caller must still call
            // CompleteCommStateUpdate to keep the calls balanced.
            this._CommStateUpdateLockCount++;
            return succeeded;
        }

        /// <summary>
        /// Closes one level of BeginCommStateUpdate; only the last one writes the DCB to the driver
        /// and recomputes _CharacterTime. Returns false if it was called without a matching Begin.
        /// </summary>
        public bool CompleteCommStateUpdate()
        {
            if (this.m_FileHandle == System.IntPtr.Zero)
            {
                throw new IOException("Invalid handle. Port is not opened");
            }

            bool succeeded = true;
            
            // An unmatched Complete call returns false rather than letting the count go negative.
            if (this._CommStateUpdateLockCount == 0)
            {
                return false;
            }

            this._CommStateUpdateLockCount--;

            // Changes made while nested stay in _CommState, so only one SetCommState call is made
            // for the whole batch.
            if ((this._CommStateUpdateLockCount == 0) && this._CommStateDirty)
            {
                succeeded = ModbusSerialPort.SetCommState(this.m_FileHandle, ref this._CommState);

                if (succeeded)
                {
                    // ByteSize counts only the data bits, so one is added for the start bit.
                    int numberOfDataBits = 1 + this._CommState.ByteSize; //start bit + number of bit
                    int numberOfparityBits;
                    // In the Win32 DCB a Parity of 0 means no parity bit; every other value adds
                    // one bit.
                    if (this._CommState.Parity == 0)
                    {
                        numberOfparityBits = 0;
                    }
                    else
                    {
                        numberOfparityBits = 1;
                    }

                    // A StopBits of 0 means one stop bit; both 1.5 and 2 are counted as two. For
                    // example, 8 data bits, even parity and one stop bit give 1 + 8 + 1 + 1 = 11
                    // bits.
                    byte charBits = (byte)(numberOfDataBits + numberOfparityBits + ((this._CommState.StopBits == 0 ) ? 1 : 2));

                    // Seconds per character; at 9600 baud an 11-bit character takes 11 / 9600,
                    // about 1.15 ms. A BaudRate of 0 would give infinity, since this is float
                    // division.
                    this._CharacterTime = (float)charBits / this._CommState.BaudRate;
                }
            }

            return succeeded;
        }
        #endregion




        #region SerialPort Structure
        /// <summary>
        /// Represent a serial DCB structure
        /// </summary>
        public struct DCB
        {
            #region Fields
            /// <summary>
            /// The length of the structure.
            /// </summary>
            public int DCBlength;
            /// <summary>
            /// The baud rate at which the communications device operates. This member can be an actual baud rate value or one of the following indexes.
            /// </summary>
            public uint BaudRate;
            /// <summary>
            /// Flags
            /// </summary>
            public uint Flags;

            /// <summary>
            /// This member is reserved; it must be zero.
            /// </summary>
            public ushort wReserved;

            /// <summary>
            /// The minimum number of bytes in use allowed in the input buffer before flow control
            /// is activated to allow transmission by the sender
            /// </summary>
            public ushort XonLim;

            /// <summary>
            /// The minimum number of free bytes allowed in the input buffer before flow control
            /// is activated to inhibit the sender
            /// </summary>
            public ushort XoffLim;

            /// <summary>
            /// The number of bits in the bytes transmitted and received.
            /// </summary>
            public byte ByteSize;

            /// <summary>
            /// value of the parity scheme to be used
            /// </summary>
            public byte Parity;

            /// <summary>
            /// value of the number of stop bits to be used.
            /// </summary>
            public byte StopBits;

            /// <summary>
            /// value of the XON character for both transmission and reception
            /// </summary>
            public sbyte XonChar;

            /// <summary>
            /// value of the XOFF character for both transmission and reception
            /// </summary>
            public sbyte XoffChar;

            /// <summary>
            /// value of the character used to replace bytes received with a parity error.
            /// </summary>
            public sbyte ErrorChar;

            /// <summary>
            /// value of the character used to signal the end of data.
            /// </summary>
            public sbyte EofChar;

            /// <summary>
            /// value of the character used to signal an event.
            /// </summary>
            public sbyte EvtChar;

            /// <summary> 
            ///  reserved
            /// </summary> 
            public ushort wReserved1;
            #endregion

            #region Properties
            /// <summary>
            /// specifies if binary transfer is allowed.
            /// </summary>
            public uint fBinary
            {
                get
                {
                    return this.Flags & 1U;
                }
                set
                {
                    // Each mask below is the complement of the field's bits; the value is not
                    // masked, so a flag setter must only be given 0 or 1, or it will corrupt the
                    // neighbouring bits.
                    this.Flags = (this.Flags & 4294967294U | value);
                }
            }

            /// <summary>
            /// It specifies if parity checking is performed.
            /// </summary>
            public uint fParity
            {
                get
                {
                    return this.Flags >> 1 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294967293U | value << 1);
                }
            }

            /// <summary>
            /// specifies if the CTS signal is monitored for output flow control.
            /// </summary>
            public uint fOutxCtsFlow
            {
                get
                {
                    return this.Flags >> 2 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294967291U | value << 2);
                }
            }

            /// <summary>
            /// Specifies if the DSR signal is monitored for output flow control.
            /// </summary>
            public uint fOutxDsrFlow
            {
                get
                {
                    return this.Flags >> 3 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294967287U | value << 3);
                }
            }

            /// <summary>
            /// specifies the DTR flow control type.
            /// </summary>
            public uint fDtrControl
            {
                get
                {
                    return this.Flags >> 4 & 3U;
                }
                set
                {
                    // The mask clears bits 4 and 5 before the new two-bit value is shifted into
                    // them.
                    this.Flags = (this.Flags & 4294967247U | value << 4);
                }
            }

            /// <summary>
            /// Specifies if the communications driver is sensitive to the state of the DSR signal.
            /// </summary>
            public uint fDsrSensitivity
            {
                get
                {
                    return this.Flags >> 6 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294967231U | value << 6);
                }
            }

            /// <summary>
            /// Specifies if transmission continues after the XOFF character has been sent.
            /// </summary>
            public uint fTXContinueOnXoff
            {
                get
                {
                    return this.Flags >> 7 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294967167U | value << 7);
                }
            }

            /// <summary>
            /// Specifies if XON/XOFF control is used during transmission
            /// </summary>
            public uint fOutX
            {
                get
                {
                    return this.Flags >> 8 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294967039U | value << 8);
                }
            }

            /// <summary>
            /// Specifies if XON/XOFF control is used during reception
            /// </summary>
            public uint fInX
            {
                get
                {
                    return this.Flags >> 9 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294966783U | value << 9);
                }
            }

            /// <summary>
            /// Indicates whether bytes received with parity errors are replaced with the character
            /// specified by the ErrorChar member.
            /// </summary>
            public uint fErrorChar
            {
                get
                {
                    return this.Flags >> 10 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294966271U | value << 10);
                }
            }

            /// <summary>
            /// Specifies if null bytes are discarded
            /// </summary>
            public uint fNull
            {
                get
                {
                    return this.Flags >> 11 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294965247U | value << 11);
                }
            }

            /// <summary>
            /// Specifies the RTS flow control.
            /// </summary>
            public uint fRtsControl
            {
                get
                {
                    return this.Flags >> 12 & 3U;
                }
                set
                {
                    // The mask clears bits 12 and 13 before the new two-bit value is shifted into
                    // them.
                    this.Flags = (this.Flags & 4294955007U | value << 12);
                }
            }

            /// <summary>
            /// Specifies if the driver terminates all read and write operations with an error status if an error occurs.
            /// </summary>
            public uint fAbortOnError
            {
                get
                {
                    return this.Flags >> 14 & 1U;
                }
                set
                {
                    this.Flags = (this.Flags & 4294950911U | value << 14);
                }
            }
            #endregion
         
            #region To DCB Structure
            public override string ToString()
            {
                return string.Concat(new object[]
				{
					"DCBlength: ", 
					this.DCBlength, 
					"\r\nBaudRate: ", 
					this.BaudRate, 
					"\r\nfBinary: ", 
					this.fBinary, 
					"\r\nfParity: ", 
					this.fParity, 
					"\r\nfOutxCtsFlow: ", 
					this.fOutxCtsFlow, 
					"\r\nfOutxDsrFlow: ", 
					this.fOutxDsrFlow, 
					"\r\nfDtrControl: ", 
					this.fDtrControl, 
					"\r\nfDsrSensitivity: ", 
					this.fDsrSensitivity, 
					"\r\nfTXContinueOnXoff: ", 
					this.fTXContinueOnXoff, 
					"\r\nfOutX: ", 
					this.fOutX, 
					"\r\nfInX: ", 
					this.fInX, 
					"\r\nfErrorChar: ", 
					this.fErrorChar, 
					"\r\nfNull: ", 
					this.fNull, 
					"\r\nfRtsControl: ", 
					this.fRtsControl, 
					"\r\nfAbortOnError: ", 
					this.fAbortOnError, 
					"\r\nXonLim: ", 
					this.XonLim, 
					"\r\nXoffLim: ", 
					this.XoffLim, 
					"\r\nByteSize: ", 
					this.ByteSize, 
					"\r\nParity: ", 
					this.Parity, 
					"\r\nStopBitsType: ", 
					this.StopBits, 
					"\r\nXonChar: ", 
					this.XonChar, 
					"\r\nXoffChar: ", 
					this.XoffChar, 
					"\r\nEofChar: ", 
					this.EofChar, 
					"\r\nEvtChar: ", 
					this.EvtChar, 
					"\r\n"
				});
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// Time-out structure 
        /// </summary>
        public struct SerialTimeouts
        {
            /// <summary>
            /// Specifies the maximum time, in milliseconds
            /// </summary>
            public uint ReadIntervalTimeout;
            /// <summary>
            /// Specifies the multiplier
            /// </summary>
            public uint ReadTotalTimeoutMultiplier;
            /// <summary>
            /// Specifies the constant, in milliseconds.
            /// </summary>
            public uint ReadTotalTimeoutConstant;
            /// <summary>
            /// Specifies the multiplier, in milliseconds
            /// </summary>
            public uint WriteTotalTimeoutMultiplier;
            /// <summary>
            /// Specifies the constant
            /// </summary>
            public uint WriteTotalTimeoutConstant;
            /// <summary>
            /// Initilize values
            /// </summary>
            /// <param name="readIntervalTimeout"></param>
            /// <param name="readTotalTimeoutMultiplier"></param>
            /// <param name="readTotalTimeoutConstant"></param>
            /// <param name="writeTotalTimeoutMultiplier"></param>
            /// <param name="writeTotalTimeoutConstant"></param>
            public SerialTimeouts(uint readIntervalTimeout, uint readTotalTimeoutMultiplier, uint readTotalTimeoutConstant, uint writeTotalTimeoutMultiplier, uint writeTotalTimeoutConstant)
            {
                // The argument order follows the COMMTIMEOUTS field order: three read values, then
                // two write values.
                this.ReadIntervalTimeout = readIntervalTimeout;
                this.ReadTotalTimeoutMultiplier = readTotalTimeoutMultiplier;
                this.ReadTotalTimeoutConstant = readTotalTimeoutConstant;
                this.WriteTotalTimeoutMultiplier = writeTotalTimeoutMultiplier;
                this.WriteTotalTimeoutConstant = writeTotalTimeoutConstant;
            }
            public override string ToString()
            {
                return string.Concat(new object[]
				{
					"ReadIntervalTimeout: ", 
					this.ReadIntervalTimeout, 
					"\r\nReadTotalTimeoutMultiplier: ", 
					this.ReadTotalTimeoutMultiplier, 
					"\r\nReadTotalTimeoutConstant: ", 
					this.ReadTotalTimeoutConstant, 
					"\r\nWriteTotalTimeoutMultiplier: ", 
					this.WriteTotalTimeoutMultiplier, 
					"\r\nWriteTotalTimeoutConstant: ", 
					this.WriteTotalTimeoutConstant, 
					"\r\n"
				});
            }
        }

        /// <summary>
        /// The COMSTAT structure contains information about a communications device. 
        /// </summary>
        public struct COMSTAT
        {
            /// <summary>
            /// inil value for flag
            /// </summary>
            private uint flags;
            /// <summary>
            /// Initil value for input queue
            /// </summary>
            private uint cbInQue;
            /// <summary>
            /// Initil value for output queue
            /// </summary>
            private uint cbOutQue;
            /// <summary>
            /// Get or set value of input queue
            /// </summary>
            public uint CbInQue
            {
                get
                {
                    return this.cbInQue;
                }
                set
                {
                    this.cbInQue = value;
                }
            }
            /// <summary>
            /// Get or set value of output queue
            /// </summary>
            public uint CbOutQue
            {
                get
                {
                    return this.cbOutQue;
                }
                set
                {
                    this.cbOutQue = value;
                }
            }
        }
        #region Native Serial Functions
        /// <summary>
        /// Perform serial I/O  by calling Windows handle functions to open a port, 
        /// clear error, set time-out, set communication state, open/close a port,  read/write data and so on.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, ExactSpelling = true, CharSet = CharSet.Unicode, EntryPoint = "CreateFileW")]
        private static extern System.IntPtr CreateFile(string filename, uint access, uint sharemode, uint security_attributes, uint creation, uint flags, uint template);

        /// <summary>
        /// The pointer overload lets Read and Write pass a buffer pinned at an offset; a zero
        /// lpOverlapped makes the call synchronous.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "WriteFile")]
        private unsafe static extern bool WriteFile(System.IntPtr hFile, byte* dataBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, [Optional] System.IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "ReadFile")]
        private unsafe static extern bool ReadFile(System.IntPtr hFile, byte* dataBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, [Optional] System.IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CloseHandle")]
        private static extern bool CloseHandle(System.IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "SetCommTimeouts")]
        private static extern bool SetCommTimeouts(System.IntPtr hFile, ref ModbusSerialPort.SerialTimeouts lpCommTimeouts);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GetCommTimeouts")]
        private static extern bool GetCommTimeouts(System.IntPtr hFile, out ModbusSerialPort.SerialTimeouts lpCommTimeouts);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "SetCommState")]
        private static extern bool SetCommState(System.IntPtr hFile, ref ModbusSerialPort.DCB lpDCB);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GetCommState")]
        private static extern bool GetCommState(System.IntPtr hFile, ref ModbusSerialPort.DCB lpDCB);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "EscapeCommFunction")]
        private static extern bool EscapeCommFunction(System.IntPtr hFile, uint dwFunc);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "PurgeComm")]
        private static extern bool PurgeComm(System.IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "ClearCommError")]
        private static extern bool ClearCommError(System.IntPtr hFile, out uint error, ref ModbusSerialPort.COMSTAT commStatus);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GetLastError")]
        private static extern int GetLastError();
        #endregion

        /// <summary>
        /// open a new file by creating a file handle
        /// </summary>
        private System.IntPtr m_FileHandle = System.IntPtr.Zero;
        /// <summary>
        /// construtor of port file
        /// </summary>
        /// <param name="fileName"> port file name</param>
        public ModbusSerialPort(string fileName)
        {
            if (fileName == null)
            {
                throw new System.ArgumentNullException("fileName");
            }
            if (fileName == string.Empty)
            {
                throw new System.ArgumentException("fileName should not empty", "fileName");
            }
            this.m_FileName = fileName;
            // The "\\.\" prefix is added so that device names such as COM10 and above can be
            // opened; names that already have it are left as they are.
            if (!this.m_FileName.StartsWith("\\\\.\\"))
            {
                this.m_FileName = "\\\\.\\" + this.m_FileName;
            }
            // The constructor opens the port straight away, so a missing or busy device makes
            // construction throw.
            this.Open();
        }
        /// <summary>
        /// open the port 
        /// </summary>
        internal void Open()
        {
            // GENERIC_READ | GENERIC_WRITE access, no sharing and OPEN_EXISTING, so the port must
            // already exist and no other handle may hold it.
            this.m_FileHandle = ModbusSerialPort.CreateFile(this.m_FileName, 3221225472U, 0U, 0U, 3U, 0U, 0U);
            // CreateFile reports failure with INVALID_HANDLE_VALUE (-1), not zero; the handle is
            // reset to zero so that the other members treat the port as not opened.
            if (this.m_FileHandle.ToInt64() == -1L)
            {
                this.m_FileHandle = System.IntPtr.Zero;
                throw new Win32Exception();
            }
            // With ReadIntervalTimeout and ReadTotalTimeoutMultiplier both at MAXDWORD and a
            // constant between 0 and MAXDWORD, ReadFile returns as soon as any byte is present, or
            // waits up to 257 ms for the first one and then returns 0. Write timeouts are
            // disabled.
            this.SetTimeouts(4294967295U, 4294967295U, 257U, 0U, 0U);
        }


        /// <summary>
        /// The SetCommTimeouts function sets the time-out parameters for all read and write operations on a specified communications device.
        /// </summary>
        /// <param name="ReadIntervalTimeout">see ReadIntervalTimeout</param>
        /// <param name="ReadTotalTimeoutMultiplier">see ReadTotalTimeoutMultiplier</param>
        /// <param name="ReadTotalTimeoutConstant">see ReadTotalTimeoutConstant</param>
        /// <param name="WriteTotalTimeoutMultiplier">see WriteTotalTimeoutMultiplier</param>
        /// <param name="WriteTotalTimeoutConstant">see WriteTotalTimeoutConstant</param>
        public void SetTimeouts(uint ReadIntervalTimeout, uint ReadTotalTimeoutMultiplier, uint ReadTotalTimeoutConstant, uint WriteTotalTimeoutMultiplier, uint WriteTotalTimeoutConstant)
        {
            if (this.m_FileHandle == System.IntPtr.Zero)
            {
                throw new System.IO.IOException("Invalid handle. Port is not opened");
            }
            ModbusSerialPort.SerialTimeouts timeouts = new ModbusSerialPort.SerialTimeouts(ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant, WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant);
            // The result of SetCommTimeouts is not checked, so a failure here goes unreported.
            ModbusSerialPort.SetCommTimeouts(this.m_FileHandle, ref timeouts);
        }
        /// <summary>
        /// Sets the read interval timeout.
        /// Timeout is the maximum time allowed to elapse between the arrival of two characters.
        /// </summary>
        /// <param name="ReadIntervalTimeout">arrival of two characters.</param>
        public void SetReadIntervalTimeout(uint ReadIntervalTimeout)
        {
            if (this.m_FileHandle == System.IntPtr.Zero)
            {
                throw new System.IO.IOException("Invalid handle. Port is not opened");
            }
            // Reads the timeouts back first, so that only the interval value changes and the other
            // four are kept.
            ModbusSerialPort.SerialTimeouts serialTimeouts = default(ModbusSerialPort.SerialTimeouts);
            ModbusSerialPort.GetCommTimeouts(this.m_FileHandle, out serialTimeouts);
            serialTimeouts.ReadIntervalTimeout = ReadIntervalTimeout;
            ModbusSerialPort.SetCommTimeouts(this.m_FileHandle, ref serialTimeouts);
        }

        /// <summary>
        /// close a port
        /// </summary>
        public void Close()
        {
            // After Close, IsClosed is true, but the file name is gone, so Open cannot be called
            // again on this instance.
            ModbusSerialPort.CloseHandle(this.m_FileHandle);
            this.m_FileHandle = System.IntPtr.Zero;
            this.m_FileName = null;
        }
        /// <summary>
        /// discard all characters in the input buffer
        /// </summary>
        /// <returns></returns>
        public bool PurgeRead()
        {
            // 8 is PURGE_RXCLEAR, which clears the input buffer.
            return ModbusSerialPort.PurgeComm(this.m_FileHandle, 8U);
        }

        /// <summary>
        /// discard all characters in the output buffer
        /// </summary>
        /// <returns></returns>
        public bool PurgeWrite()
        {
            // 4 is PURGE_TXCLEAR, which clears the output buffer.
            bool result = ModbusSerialPort.PurgeComm(this.m_FileHandle, 4U);
            return result;
        }

        /// <summary>
        /// discard read/write in Windows operation system
        /// </summary>
        /// <returns></returns>
        public bool Purge()
        {
            // The results of the two purges are ignored, so this always reports true.
            this.PurgeRead();
            this.PurgeWrite();
            return true;
        }
        /// <summary>
        /// Delete the curent communication path.
        /// </summary>
        public void ClearPath()
        {
            uint errors;
            ModbusSerialPort.COMSTAT statusOfCom = new ModbusSerialPort.COMSTAT();
            // Clears any pending line error first, because the driver blocks further I/O while an
            // error is set and abort-on-error is in effect.
            ModbusSerialPort.ClearCommError(this.m_FileHandle, out errors, ref statusOfCom);
            // 15 combines TXABORT, RXABORT, TXCLEAR and RXCLEAR, so it both ends pending
            // operations and empties both buffers.
            ModbusSerialPort.PurgeComm(this.m_FileHandle, 15U);
        }
        /// <summary>
        /// attempt to cancle all pending events.
        /// </summary>
        /// <returns></returns>
        public bool CancelRead()
        {
            // 2 is PURGE_RXABORT, which ends pending reads without clearing the buffer.
            return ModbusSerialPort.PurgeComm(this.m_FileHandle, 2U);
        }

        public bool CancelWrite()
        {
            // 1 is PURGE_TXABORT, which ends pending writes without clearing the buffer.
            return ModbusSerialPort.PurgeComm(this.m_FileHandle, 1U);
        }

        public bool CancelAll()
        {
            // As with Purge, the results are ignored and true is always returned.
            this.CancelRead();
            this.CancelWrite();
            return true;
        }
        /// <summary>
        /// Read byte[] buffer
        /// </summary>
        /// <param name="buffer">byte</param>
        /// <param name="index">index </param>
        /// <param name="count">count </param>
        /// <returns></returns>
        public virtual unsafe int Read(byte[] buffer, int index, int count)
        {
            if (this.m_FileHandle == System.IntPtr.Zero)
            {
                throw new System.IO.IOException("Invalid handle. Port is not opened");
            }
            if (buffer == null)
            {
                throw new System.ArgumentNullException("buffer");
            }
            if (buffer.Length == 0)
            {
                throw new System.ArgumentException("buffer should not empty", "buffer");
            }
            // Index must point inside the buffer, so a zero count at buffer.Length is also
            // rejected.
            if (index < 0 || buffer.Length <= index)
            {
                throw new System.ArgumentOutOfRangeException("index out of range", "index");
            }
            if (count < 0 || count > buffer.Length)
            {
                throw new System.ArgumentOutOfRangeException("insufficient count", "count");
            }
            if (index + count > buffer.Length)
            {
                throw new System.ArgumentOutOfRangeException("insufficient memory", "buffer");
            }
            uint bytesRead = 0u;
            // The buffer is pinned so the GC cannot move it while ReadFile writes through the raw
            // pointer; the handle is freed in finally even if the read throws.
            System.Runtime.InteropServices.GCHandle pinnedBuffer = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                byte* ptr = (byte*)(void*)pinnedBuffer.AddrOfPinnedObject();
                if (!ModbusSerialPort.ReadFile(this.m_FileHandle, ptr + index, (uint)count, out bytesRead, System.IntPtr.Zero))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                pinnedBuffer.Free();
            }
            // Given the timeouts set in Open, this can be fewer than count, or 0 after the wait
            // with no bytes, so callers must loop or check the result.
            return (int)bytesRead;
        }
        /// <summary>
        /// Get the length of the buffer queue.
        /// </summary>
        /// <returns></returns>
        public int ReadBufferQueueLength()
        {
            uint errors;
            ModbusSerialPort.COMSTAT statusOfCom = new ModbusSerialPort.COMSTAT();
            ModbusSerialPort.ClearCommError(this.m_FileHandle, out errors, ref statusOfCom);
            // ClearCommError is used here to fill COMSTAT; as a side effect it also clears any
            // pending line error.
            return (int)statusOfCom.CbInQue;
        }

        /// <summary>
        /// Write to serial port 
        /// </summary>
        /// <param name="buffer">bytes to write</param>
        /// <param name="offset">offset of buffer where data start at</param>
        /// <param name="count">length of bytes to write</param>
        public unsafe void Write(byte[] buffer, int offset, int count)
        {
            if (this.m_FileHandle == System.IntPtr.Zero)
            {
                throw new System.IO.IOException("Invalid handle. Port is not opened");
            }
            if (buffer == null)
            {
                throw new System.ArgumentNullException("buffer");
            }
            if (buffer.Length == 0)
            {
                throw new System.ArgumentException("buffer should not empty", "buffer");
            }
            if (offset < 0 || buffer.Length <= offset)
            {
                throw new System.ArgumentOutOfRangeException("offset out of range", "offset");
            }
            if (count < 0 || count > buffer.Length)
            {
                throw new System.ArgumentOutOfRangeException("insufficient count", "count");
            }
            if (offset + count > buffer.Length)
            {
                throw new System.ArgumentOutOfRangeException("insufficient memory", "buffer");
            }
            uint bytesWritten = 0u;
            // Pinning works the same way as in Read. The byte count written is not returned or
            // compared with count.
            System.Runtime.InteropServices.GCHandle pinnedBuffer = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                byte* ptr = (byte*)(void*)pinnedBuffer.AddrOfPinnedObject();
                if (!ModbusSerialPort.WriteFile(this.m_FileHandle, ptr + offset, (uint)count, out bytesWritten, System.IntPtr.Zero))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                pinnedBuffer.Free();
            }
        }
    }
}
