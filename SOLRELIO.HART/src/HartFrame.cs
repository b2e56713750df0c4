/*
 * Holds one HART frame and converts it to and from bytes. Pack builds a transmit buffer: preamble
 * bytes of 0xff, the delimiter, an address that PackAddress builds from the polling address for
 * short frames or from manufacturer ID, device type code and device ID for long ones, then the
 * command, the byte count, the data and an XOR checksum over everything after the preamble. Unpack
 * parses a received buffer that starts at the delimiter with a small state machine, takes two
 * status bytes from the front of the data and sets CheckSumError when the checksum differs or the
 * buffer ends early. The delimiter decides how many address bytes are written and read, while
 * FrameType decides which address value PackAddress builds.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /* information about HART adress */
    /*
        --Burrst Frame----------------------------------------------
	        Pramble ~ | Delimiter | Address | Command | Byte Count | Payload | Check Sum | 20bytes == 15 + 5
            Address - Self defined by user

	        0xff 0xff 0xff ~ 0xff	6 (0) 0x82 	0 0x00 0x02		 0x00 00 02	177 A4 20 04 92	 24 + 5 = 29
                                0x82	00000010
                                        ^- Device
                                        -^ Burst Frame
                                      ^-- Address
                                     ^--- Address
                                    ^---- Uniqueu Ident
                                  ^------ Uniqueu Ident
                                 ^------- Uniqueu Ident
                                ^-------- Priamry Master

        --Response Frame--------------------------------------------

            Pramble ~ | Delimiter | Address | Command | Byte Count | Status | Payload | Check Sum | 20bytes == 15 + 5

	        0xff 0xff 0xff ~ 0xff	6 (5) 0x86 	0  	0 	            0  00 80   177 A4 20 04 92	24 + 5 = 29 

                         0x86	101
                                ^- 

   */


    /// <summary>
    /// RXTX packet
    /// </summary>
    public class HartFrame
    {

        /// <summary>
        /// Type of 
        /// </summary>
        private HartFrameType _FrameType = HartFrameType.Long;


        /// <summary>
        /// hart delimiter
        /// </summary>
        private HartDelimiter _Delimiter = 0;
        

        /// <summary>
        ///  Data buffer
        /// </summary>
        protected byte[] _Data = null;


        #region Header

        /// <summary>
        /// Preamble Count
        /// </summary>
        private byte _PreampleCount = 5;

        /// <summary>
        /// Master device address
        /// </summary>
        private long _Address = 0;

        /// <summary>
        /// Manufacturer ID code
        /// </summary>
        private byte _ManufactureID = 31;  


        private byte _DeviceTypeCode = 0;


      
        // for comm star----------------

        // for polling address
        private byte _PollingAddress = 0;

        // if long address will be used
        private long _DeviceID = 0;


        // transient data

        /// <summary>
        /// hart command
        /// </summary>
        private byte _Command = 0;


        /// <summary>
        /// Byte count field of the frame; Unpack reads it from the buffer and Pack overwrites it
        /// with Data.Length whenever Data is set.
        /// </summary>
        private byte _CommandDataLength = 0;


        
        #endregion

        #region Status Part

        /// <summary>
        /// Device status flag
        /// </summary>
        private byte _Status1 = 0;

        private byte _Status2 = 0;

        /// <summary>
        /// Size that AllocDataBuffer allocates; Unpack sets it to the byte count so the data array
        /// matches the received payload length.
        /// </summary>
        private byte _DataSize = 0;


        #endregion


       

        /// <summary>
        /// Maximum Size
        /// </summary>
        public static readonly byte _MAXDATASIZE = 255;


        /// <summary>
        /// Intialzie time for performance check
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }


        /// <summary>
        /// CheckSumError
        /// </summary>
        private bool _CheckSumError = false;



        /// <summary>
        /// Master Type
        /// </summary>
        private HartMasterType _MasterType;



        /// <summary>
        /// Set by Unpack when the XOR check fails or the buffer ends before the check byte is
        /// reached.
        /// </summary>
        public bool CheckSumError
        {
            get { return this._CheckSumError; }
            set { this._CheckSumError = value; }
        }


        /// <summary>
        /// Used by PackAddress only for short frames.
        /// </summary>
        public byte PollingAddress
        {
            get { return this._PollingAddress; }
            set { this._PollingAddress = value; }
        }


        /// <summary>
        /// ManufactureID, DeviceTypeCode and DeviceID are read only by PackAddress for long frames;
        /// Unpack does not set them.
        /// </summary>
        public byte ManufactureID
        {
            get { return this._ManufactureID; }
            set { this._ManufactureID = value; }
        }

        public byte DeviceTypeCode
        {
            get { return this._DeviceTypeCode; }
            set { this._DeviceTypeCode = value; }
        }

        public long DeviceID
        {
            get { return this._DeviceID; }
            set { this._DeviceID = value; }
        }

        /// <summary>
        /// Frame type
        /// </summary>
        public HartFrameType FrameType
        {
            // Selects which address value PackAddress builds; the number of address bytes comes
            // from Delimiter instead.
            get { return this._FrameType; }
            set { this._FrameType = value; }
        }


        /// <summary>
        /// For Preample count
        /// </summary>
        public byte PreampleCount
        {
            get
            {
                return this._PreampleCount;
            }
            set
            {
                this._PreampleCount = value;
            }
        }



        public HartDelimiter Delimiter
        {
            get
            {
                return this._Delimiter;
            }
            set
            {
                this._Delimiter = value;
            }
        }


        public long Address
        {
            get
            {
                return this._Address;
            }
            set
            {
                this._Address = value;
            }
        }



        public byte Command
        {
            get
            {
                return this._Command;
            }

            set
            {
                this._Command = value;
            }
        }

        /// <summary>
        /// Bank count
        /// </summary>
        public byte CommandDataLength
        {
            get { return _CommandDataLength; }
            set { _CommandDataLength = value; }
        }

        /// <summary>
        /// Master type
        /// </summary>
        public HartMasterType MasterType
        {
            // Pack overwrites this with its masterType argument before building the address.
            get { return this._MasterType; }
            set { this._MasterType = value; }
        }

        /// <summary>
        /// Check whether primary master
        /// </summary>
        public bool IsResponseToPrimaryMaster
        {
            get
            {
                if (IsLongAddress)
                {
                   // The primary master flag is tested against the whole address value, with a
                   // different mask constant for long and short addresses.
                   return (HartConstant._IS_PRIMARY_MASTER_LONG & this._Address) == HartConstant._IS_PRIMARY_MASTER_LONG;
                }
                else
                {
                    return (HartConstant._IS_PRIMARY_MASTER_SHORT & this._Address) == HartConstant._IS_PRIMARY_MASTER_SHORT;
                }
            }
        }


        /// <summary>
        /// Check whether slave in burst mode
        /// </summary>
        public bool IsSlaveInBurstMode
        {
            get
            {
                if (IsLongAddress)
                {
                    return ((HartConstant._IS_BURST_MODE_LONG & this._Address) == HartConstant._IS_BURST_MODE_LONG);
                }
                else
                {
                    return ((HartConstant._IS_BURST_MODE_SHORT & this._Address) == HartConstant._IS_BURST_MODE_SHORT);
                }
            }
        }

        /// <summary>
        /// Check if it is the long address packet
        /// </summary>
        public bool IsLongAddress
        {
            get
            { 
                // Only the three long delimiter values count as long; any other delimiter,
                // including 0 after Clear, is treated as short.
                if(this._Delimiter == HartDelimiter.BurstFrameLong || 
                    this._Delimiter == HartDelimiter.MasterToSlaveLong || 
                        this._Delimiter == HartDelimiter.SlaveToMasterLong)
                {
                    return true;
                }
                else
                    return false;
            }
        }


        /// <summary>
        /// Specify if this message has data
        /// </summary>
        private bool _Status = false;
        /// <summary>
        /// Only stored here; Pack and Unpack neither read nor set it.
        /// </summary>
        public bool HasStatus
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }

        /// <summary>
        /// Error happened
        /// </summary>
        public bool IsErrorFrame
        {
            get
            {
                // Any nonzero first status byte marks an error frame; Status2 is not considered.
                return this._Status1 != 0;
            }
        }




        public byte DataSize
        {
            get
            {
                return this._DataSize;
            }
            set
            {
                this._DataSize = value;
            }
        }

        public byte Status1
        {
            get
            {
                return this._Status1;
            }
            set
            {
                this._Status1 = value;
            }
        }

        public byte Status2
        {
            get
            {
                return this._Status2;
            }
            set
            {
                this._Status2 = value;
            }
        }

        /// <summary>
        /// Property for field data (TXRX)
        /// </summary>
        public byte[] Data
        {
            get
            {
                return this._Data;
            }
            set
            {
                this._Data = value;
            }
        }


        /// <summary>
        /// Exclusive or-ed value
        /// </summary>
        private byte _CheckSum;


        /// <summary>
        /// For check sum
        /// </summary>
        public byte CheckSum
        {
            get
            {
                return this._CheckSum;
            }
            set
            {
                this._CheckSum = value;
            }
        }




        #region for device implementation usage only

        /// <summary>
        /// Index in case of any user specified data is over 255
        /// </summary>
        private byte _Index = 0;

        #endregion


        #region Constructor

        /// <summary>
        /// default
        /// </summary>
        public HartFrame()
        {

        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="frameType"></param>
        public HartFrame(HartFrameType frameType)
        {
            Guard.ArgumentNotNull(frameType, "frameType");

            this._FrameType = frameType;

        }
        #endregion

        #region Methods

        public void AllocDataBuffer() 
        {
            // Allocates exactly DataSize bytes; AppendBytes writes into this buffer, so DataSize
            // must be large enough for everything appended and this must run first.
            _Data = new byte[_DataSize];  
        }


        /// <summary>
        /// For appending data to the hart
        /// </summary>
        /// <param name="data"></param>
        public void AppendBytes(byte[] data)
        {
            // The length is cast to byte, so only the low 8 bits of data.Length are used as the
            // copy size.
            this.AppendBytes(data, 0, (byte)data.Length);
        }

        public void AppendBytes(byte[] data, byte size)
        {
            this.AppendBytes(data, 0, size);
        }

        public void AppendBytes(byte[] data, int offset, byte size)
        {
            // Copies into _Data at the running _Index and advances it; Array.Copy throws if the
            // copy would run past the end of _Data, and _Index, being a byte, wraps past 255.
            Array.Copy(data, offset, this._Data, _Index, size);
            _Index += size;
        }
               

        /// <summary>
        /// Builds a new frame with the fields assigned below; Data is duplicated with Array.Clone
        /// so the two frames do not share a buffer.
        /// </summary>
        public object Clone()
        {
            HartFrame hartFrame = new HartFrame();

            hartFrame._Address = this._Address;
            hartFrame._CheckSum = this.CheckSum;
            hartFrame._Command = this._Command;
            hartFrame._CommandDataLength = this._CommandDataLength;
            if (this._Data != null)
                hartFrame._Data = (byte[])this._Data.Clone();
            hartFrame._DataSize = this._DataSize;
            hartFrame._Delimiter = this._Delimiter;
            hartFrame._FrameType = this._FrameType;
            hartFrame._Index = this._Index;
            hartFrame._PreampleCount = this._PreampleCount;
            hartFrame.Status1 = this.Status1;
            hartFrame.Status2 = this.Status2;
            hartFrame.CheckSumError = this.CheckSumError;
            
            return hartFrame;
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            // Resets frame contents for reuse; PreampleCount becomes 0, unlike its default of 5,
            // so Pack after Clear writes no preamble unless it is set again.
            this._PreampleCount = 0;
            this._Delimiter = 0;
            this._Address = 0;
            this._Command = 0;
            this._CommandDataLength = 0;
            this._DataSize = 0;
            this._Status1 = 0;
            this._Status2 = 0;
            this._Data = null;
            this._CheckSum = 0;
            this._Index = 0;
        }

        /// <summary>
        /// Pack Address
        /// </summary>
        private void PackAddress()
        {
            // Long address value is ((flag + ManufactureID) << 32) | (DeviceTypeCode << 24) |
            // DeviceID; a secondary master with ManufactureID 0x1F, type 0x10 and DeviceID
            // 0x123456 gives 0x1F10123456.
            if (this._FrameType == HartFrameType.Long)
            {
                this._Address = 0;

                if (this._MasterType == HartMasterType.PrimaryMaster)
                {
                    // The flag is added before the manufacturer ID, so in long frames it is
                    // shifted left together with it.
                    this._Address = HartConstant._IS_PRIMARY_MASTER_SHORT;
                }

                this._Address += _ManufactureID;
                this._Address <<= 8;
                this._Address |= _DeviceTypeCode;
                this._Address <<= 24;
                this._Address |= _DeviceID;
            }
            else
            {
                this._Address = 0;

                if (this._MasterType == HartMasterType.PrimaryMaster)
                {
                    this._Address = HartConstant._IS_PRIMARY_MASTER_SHORT;
                }

                // Short address is the flag plus the polling address; polling address 2 from a
                // secondary master gives 2.
                this._Address += _PollingAddress;
            }

        }


        /// <summary>
        /// The buffer must begin at the delimiter, because the None and Preample states consume no
        /// bytes; Address is ORed into, so it must be 0 beforehand, as in a new frame or after
        /// Clear.
        /// </summary>
        public void Unpack(byte[] commandBuffer)
        {
            Guard.CollectionNotNullOrEmpty(commandBuffer, "commandBuffer");

            HartFrameState state = HartFrameState.None;

            int commandBufferIndex = 0;

            // Ends at Ready or when the buffer runs out; None, Preample and Status only change
            // state, so each byte is read by exactly one of the other states.
            while (commandBufferIndex < commandBuffer.Length && 
                    state != HartFrameState.Ready)
            {
                switch (state)
                {
                    case HartFrameState.None:
                        state = HartFrameState.Preample; 
                        break;

                    case HartFrameState.Preample: 
                        state = HartFrameState.Delimiter;  
                        break;

                    case HartFrameState.Delimiter:
                        this.Delimiter = (HartDelimiter)commandBuffer[commandBufferIndex];
                        commandBufferIndex++;
                        state = HartFrameState.Address;
                         break;

                    case HartFrameState.Address:
                        int addressByteLength = (this.IsLongAddress == true) ? 
                                                    HartConstant._LONG_ADDRESS_LENGTH :
                                                    HartConstant._SHORT_ADDRESS_LENGTH;

                        // Address bytes arrive most significant first and each later byte is
                        // shifted in from the right: 0x12 then 0x34 gives 0x1234.
                        this.Address |= commandBuffer[commandBufferIndex];
                        commandBufferIndex++;


                   
                        for (int i = 1; i < addressByteLength; i++)
                        {
                            this.Address <<=8;
                            
                            this.Address |= commandBuffer[commandBufferIndex];
                            commandBufferIndex++;
                        }
                      
                        state = HartFrameState.Command;
                        break;

                    case HartFrameState.Command:
                        this.Command = commandBuffer[commandBufferIndex];
                        commandBufferIndex++;
                        state = HartFrameState.ByteCount;
                        break;

                    case HartFrameState.ByteCount:
                        this.CommandDataLength = commandBuffer[commandBufferIndex];

                        // for allocation (to avoid alloc, dealloc)
                        this.DataSize = this.CommandDataLength;

                        AllocDataBuffer();

                        commandBufferIndex++;
                        
                        // A zero byte count skips the status and data states and goes straight to
                        // the check byte.
                        if (CommandDataLength == 0) 
                            state = HartFrameState.CheckByte;  // escape data
                        else
                            state = HartFrameState.Status;
                        
                        break;

                    case HartFrameState.Status:
                        if (DataSize != 0)
                            state = HartFrameState.Data;
                        else
                            state = HartFrameState.CheckByte;
                        break;

                    case HartFrameState.Data:

                        byte[] responseData = new byte[this.DataSize];
                        // Copies DataSize bytes from the current index; Array.Copy throws if the
                        // buffer is shorter than the byte count claims.
                        Array.Copy(commandBuffer, commandBufferIndex, responseData, 0, this.DataSize);
                        
                        // getting data
                        this.Data = responseData;

                        commandBufferIndex += this.DataSize;

                        if (responseData != null &&
                            responseData.Length > 1)
                        {
                            // The first two data bytes become Status1 and Status2 and also stay in
                            // Data; with only one data byte no status is taken.
                            this._Status1 = responseData[0];
                            this._Status2 = responseData[1];
                        }

                        state = HartFrameState.CheckByte;
                        break;

                    case HartFrameState.CheckByte:

                        this.CheckSum = commandBuffer[commandBufferIndex];

                        Int32 exOredValue = 0;
                        // The checksum is the XOR of every byte before the check byte, delimiter
                        // through data: bytes 0x02 0x80 0x00 0x00 give 0x82, so the check byte
                        // must be 0x82.
                        for (int i = 0; i < commandBufferIndex; i++)
                            exOredValue ^= commandBuffer[i];

                        this.CheckSumError = false;
                        if(exOredValue != CheckSum)
                        {
                            this.CheckSumError = true;
                        }

                        commandBufferIndex++;
                        state = HartFrameState.Ready;
                        break;
                }

            }

            // A buffer that ends before the check byte, for example right after the byte count, is
            // flagged as a checksum error.
            if (state != HartFrameState.Ready)
                this.CheckSumError = true;

        }

                
        /// <summary>
        /// hart tx frame packing function
        /// </summary>
        public byte[] Pack(HartMasterType masterType)
        {
            Guard.ArgumentNotNull(masterType, "masterType");
            

            int frameLength = 0;

            // Fixed header and trailer sizes; the payload length is added below when Data is set.
            // When Data is null, CommandDataLength must be 0, because the buffer has no room for
            // data.
            int packetSize = this._PreampleCount + 
                             HartConstant._DELIMITER_LENGTH +
                             ((this.IsLongAddress == true) ? HartConstant._LONG_ADDRESS_LENGTH : HartConstant._SHORT_ADDRESS_LENGTH) + 
                             HartConstant._COMMAND_LENGTH +
                             HartConstant._BYTE_COUNTE_LENGTH +
                             HartConstant._CHECKSUM_LENGTH;


            if (this.Data != null)
            {
                packetSize += this.Data.Length;

                // The byte count field is taken from Data itself, cast to byte.
                this.CommandDataLength = (byte) this.Data.Length;
            }


            byte[] commandBuffer = new byte[packetSize];


            // 5 Preamble packing, which is variabld consisted of 0xff
            for (; frameLength < this._PreampleCount; 
                 frameLength++)
            {
                commandBuffer[frameLength] = 0xff;
            }


            // 1 Delimiter packing
            commandBuffer[frameLength] = (byte)this._Delimiter;
            frameLength++; 

            int addressByteLength = (this.IsLongAddress == true) ? 
                HartConstant._LONG_ADDRESS_LENGTH : HartConstant._SHORT_ADDRESS_LENGTH;


            // Address bytes are filled from the last address position backwards, so the lowest
            // byte of _Address lands last and the address goes out most significant byte first.
            int addrIndex = frameLength + addressByteLength - 1;


            // pack address, with the requested master type
            this._MasterType = masterType;
            // PackAddress rebuilds _Address from the stored identity fields, replacing any value
            // Unpack or a caller put there.
            PackAddress();
            
            for (int i = 0; i < addressByteLength; i++)
            {
                commandBuffer[addrIndex] = (byte)(this._Address & 0xff);
                addrIndex--;

                // The shift consumes _Address in place, so Address no longer holds the packed
                // address once Pack returns.
                this._Address >>= 8;
                // frameLength serves as the running write position for the rest of the frame.
                frameLength++;
            }

            
            // 1 Command packing
            commandBuffer[frameLength] = this.Command;
            frameLength++;
            
            // 1 Data Length packing
            commandBuffer[frameLength] = this.CommandDataLength;
            frameLength++;


            // 0 ~ 253 DATA packing
            if (this.Data != null)
                Array.Copy(this.Data, 0, 
                             commandBuffer, frameLength, 
                               this.Data.Length);

            frameLength += this.CommandDataLength;
            

            // 1 Check Sum
            byte checkSum = 0;

            // The XOR starts after the preamble, so it covers delimiter, address, command, byte
            // count and data, the same span Unpack checks.
            for (int cnt = PreampleCount; cnt < frameLength; cnt++)
            {
                checkSum ^= commandBuffer[cnt];
            }

            commandBuffer[frameLength] = checkSum;
            frameLength++;
            
            return commandBuffer;

        }
        #endregion
    }
}
