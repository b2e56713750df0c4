/*
 * Converts Parameter values to and from the bytes of a device message, choosing the layout by the
 * DataType string. Pack and Unpack use big-endian numbers and six-bit packed text. PackCIP and
 * UnpackCIP keep 16-bit words little-endian, put the high word first inside each 32-bit value,
 * swap text and raw Packed bytes in pairs, and take a float/double byte-order index into two order
 * tables. Pack methods return a fresh buffer; Unpack methods store the result in param.Value and
 * return it. Each public method first stores its logger in the shared static _Log.
 */
using System;
using System.Linq;
using System.Text;
using SOLRELIO.Core;
using NLog;


namespace SOLRELIO.Util
{
    /// <summary>
    /// Static class with static methods needed for converting  between binary messages and Parameter values.
    /// </summary>
    public static class PackUtil
    {

        /// <summary>
        /// A null Value is logged at debug level and returns null, so callers must handle a missing
        /// buffer. An unknown DataType string throws NotImplementedException. Each numeric case
        /// starts from BitConverter's host-order bytes and reverses them, which gives big-endian
        /// bytes on a little-endian host.
        /// </summary>
        public static Byte[] Pack(Parameter param, ILogger logger)
        {
            _Log = logger;

            if (param.Value == null)
            {
                _Log.Debug(" Pack : Param Value is NULL for " + param.Value?.ToString());
                return null;
            }

            // Zero-filled buffer of the declared length. Cases using Array.Copy take param.Length
            // bytes from a fixed-width source, so a Length above that width makes the copy throw
            // ArgumentException.
            Byte[] messageStream = new Byte[param.Length];
            string dataType = param.DataType;

            switch (dataType)
            {
                case "Bool":
                    // Any true value becomes 1 and false becomes 0 in the first byte; Unpack
                    // counts only a 1 as true.
                    messageStream[0] = Convert.ToBoolean(param.Value) ? (Byte)1 : (Byte)0;
                    break;

                case "Byte":
                    // Convert.ToByte throws OverflowException outside 0 to 255 and FormatException
                    // for non-numeric text.
                    messageStream[0] = Convert.ToByte(param.Value);
                    break;

                case "Float":
                    Byte[] messageStreamFloat = BitConverter.GetBytes(Convert.ToSingle(param.Value));
                    // Reversing the host's little-endian IEEE bytes gives big-endian order: 1.0f,
                    // host bytes 00 00 80 3F, becomes 3F 80 00 00.
                    Array.Reverse(messageStreamFloat);
                    Array.Copy(messageStreamFloat, 0, messageStream, 0, param.Length);
                    break;

                case "Int24":
                    Byte[] messageStreamInt24 = BitConverter.GetBytes(Convert.ToInt32(param.Value));
                    Array.Reverse(messageStreamInt24);
                    // After reversal the most significant byte is at index 0, so copying from
                    // index 1 keeps the low three bytes: 0x123456 packs as 12 34 56, and the top
                    // byte of a negative value is dropped.
                    Array.Copy(messageStreamInt24, 1, messageStream, 0, param.Length);
                    break;

                case "Int32":
                    Byte[] messageStreamInt32 = BitConverter.GetBytes(Convert.ToInt32(param.Value));
                    // Example: 0x11223344 becomes 11 22 33 44.
                    Array.Reverse(messageStreamInt32);
                    Array.Copy(messageStreamInt32, 0, messageStream, 0, param.Length);
                    break;

                case "Int16":
                    // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767;
                    // -2 packs as FF FE.
                    Byte[] messageStreamInt16 = BitConverter.GetBytes(Convert.ToInt16(param.Value));
                    Array.Reverse(messageStreamInt16);
                    Array.Copy(messageStreamInt16, 0, messageStream, 0, param.Length);
                    break;

                // Packs upper-cased text at six bits per character, four characters into three
                // bytes. Example: Length 6 gives remainingChars 8, so two groups hold eight
                // characters.
                case "Packed":
                    string orgMsg = (string)param.Value;
                    // Upper-casing matters because only the low six bits are kept: 'a' (0x61)
                    // would keep 0x21 and unpack as '!', while 'A' (0x41) keeps 0x01 and unpacks
                    // as 'A'.
                    orgMsg = orgMsg.ToUpper();
                    // The loop consumes four characters per pass.
                    int remainingChars = param.Length * 8 / 6;

                    byte[] inputBufferBack = new byte[orgMsg.Length];

                    char[] sourceCharBuffer = orgMsg.ToCharArray();

                    int outputBufferPos = 0;

                    for (int i = 0; i < orgMsg.Length; i++)
                    {
                        // Each character is cut to its low byte here, before the six-bit mask is
                        // applied below.
                        inputBufferBack[i] = (i < orgMsg.Length) ? (byte)sourceCharBuffer[i] : (byte)32;
                    }

                    int j = 0;
                    while (remainingChars > 0)
                    {
                        uint packedGroup = 0;
                        for (int k = 0; k < 4; k++)
                        {
                            // The shift moves earlier characters up, so a group's first character
                            // ends in bits 18-23. Example: "AB" with Length 3 gives codes 01, 02,
                            // 20, 20 and group 0x042820, written as 04 28 20.
                            packedGroup <<= 6;
                            if (j < orgMsg.Length)
                            {
                                packedGroup |= inputBufferBack[j] & 0x3Fu;
                            }
                            else
                            {
                                // Past the end of the text, 0x20 is the six-bit code of a space,
                                // which Unpack turns back into ' ' and then trims.
                                packedGroup |= 0x20;
                            }
                            j++;
                        }

                        // Index 3 of these bytes stays 0 on a little-endian host, since four
                        // six-bit codes fill only 24 bits.
                        byte[] packedGroupBytes = BitConverter.GetBytes(packedGroup);

                        // Writes the low three bytes of packedGroup most significant first. When Length is
                        // not a multiple of 3, this writes past messageStream and throws.
                        for (int k = 2; k >= 0; k--)
                        {
                            messageStream[outputBufferPos] = packedGroupBytes[k];
                            outputBufferPos++;
                        }
                        remainingChars -= 4;
                    }
                    break;

                case "String":
                    // Each character keeps only its low byte, bytes after the text stay zero, and
                    // text longer than Length overruns the buffer and throws.
                    char[] c = Convert.ToString(param.Value).ToCharArray();
                    messageStream = new byte[param.Length];
                    for (int i = 0; i < c.Length; i++)
                    {
                        messageStream[i] = (byte)c[i];
                    }
                    break;

                case "UInt32":
                    // Convert.ToUInt32 throws OverflowException for negative values; the unsigned
                    // cases follow the same reverse-and-copy pattern as Int32.
                    Byte[] messageStreamUInt32 = BitConverter.GetBytes(Convert.ToUInt32(param.Value));
                    Array.Reverse(messageStreamUInt32);
                    Array.Copy(messageStreamUInt32, 0, messageStream, 0, param.Length);
                    break;

                case "UInt16":
                    Byte[] messageStreamUInt16 = BitConverter.GetBytes(Convert.ToUInt16(param.Value));
                    Array.Reverse(messageStreamUInt16);
                    Array.Copy(messageStreamUInt16, 0, messageStream, 0, param.Length);
                    break;

                case "ULong":
                    // Eight big-endian bytes; Length must be at most 8 for the copy.
                    Byte[] messageStreamULong = BitConverter.GetBytes(Convert.ToUInt64(param.Value));
                    Array.Reverse(messageStreamULong);
                    Array.Copy(messageStreamULong, 0, messageStream, 0, param.Length);
                    break;

                default:
                    throw new NotImplementedException("Data Type not implemented");
            }


            return messageStream;
        }

        /// <summary>
        /// floatdoublebyteorder indexes both order tables, so 0 to 3 works for Float and 0 to 7 for
        /// Double, and other values throw IndexOutOfRangeException. The default 1 sends float bytes
        /// in the host's own order.
        /// </summary>
        public static Byte[] PackCIP(Parameter param, ILogger logger, int floatdoublebyteorder = 1)
        {
            _Log = logger;

            if (param.Value == null)
            {
                _Log.Debug(" Pack : Param Value is NULL for " + param.Value?.ToString());
                return null;
            }

            Byte[] messageStream = new Byte[param.Length];

            string dataType = param.DataType;

            switch (dataType)
            {
                case "Bool":
                    // Position -1 with four or more bytes means a whole-value Bool, which is written
                    // as the float bytes of the value, as UnpackCIP reads it. Otherwise one byte of 0
                    // or 1 is written.
                    if (param.Position == -1 && param.Length >= 4)
                    {
                        Byte[] messageStreamFloat = BitConverter.GetBytes(Convert.ToSingle(param.Value));
                        Array.Copy(messageStreamFloat, 0, messageStream, 0, param.Length);
                    }
                    else
                        messageStream[0] = Convert.ToBoolean(param.Value) ? (Byte)1 : (Byte)0;
                    break;

                case "Byte":
                    messageStream[0] = Convert.ToByte(param.Value);
                    break;

                case "Float":
                    // Example with the default order 1: 1.0f goes out as 00 00 80 3F, the host's
                    // little-endian bytes unchanged.
                    Byte[] messageStreamFloatRev = ConvertFloatToDevice(Convert.ToSingle(param.Value), floatdoublebyteorder);
                    Array.Copy(messageStreamFloatRev, 0, messageStream, 0, param.Length);
                    break;

                case "Double":
                    // With the default order 1 the two 32-bit halves trade places: 1.0, host bytes
                    // 00 00 00 00 00 00 F0 3F, goes out as 00 00 F0 3F 00 00 00 00.
                    Byte[] messageStreamDoubleRev = ConvertDoubleToDevice(Convert.ToDouble(param.Value), floatdoublebyteorder);
                    Array.Copy(messageStreamDoubleRev, 0, messageStream, 0, param.Length);
                    break;

                case "Int24":
                    Byte[] messageStreamInt24 = BitConverter.GetBytes(Convert.ToInt32(param.Value));
                    // Always four bytes whatever Length says: the middle and high bytes as one
                    // little-endian word, then the low byte, then the top byte. 0x123456 goes out
                    // as 34 12 56 00, which UnpackCIP reads back.
                    messageStream = new Byte[4];
                    messageStream[0] = messageStreamInt24[1];
                    messageStream[1] = messageStreamInt24[2];
                    messageStream[2] = messageStreamInt24[0];
                    messageStream[3] = messageStreamInt24[3];
                    break;

                case "Int32":
                    Byte[] messageStreamInt32 = BitConverter.GetBytes(Convert.ToInt32(param.Value));
                    // High word first, each word little-endian: 0x11223344 becomes 22 11 44 33.
                    // Length must be at least 4.
                    messageStream[0] = messageStreamInt32[2];
                    messageStream[1] = messageStreamInt32[3];
                    messageStream[2] = messageStreamInt32[0];
                    messageStream[3] = messageStreamInt32[1];
                    break;

                case "Int16":
                    Byte[] messageStreamInt16 = BitConverter.GetBytes(Convert.ToInt16(param.Value));
                    // The host's little-endian bytes as they are: -2 becomes FE FF.
                    Array.Copy(messageStreamInt16, 0, messageStream, 0, param.Length);
                    break;

                case "Packed":

                    // Value must already be a byte array; any other type gives null here and fails
                    // on Length. Bytes swap in pairs, so 01 02 03 04 becomes 02 01 04 03, and an
                    // odd-length array puts its last byte one past its own end, which must still
                    // fit within Length.
                    byte[] responseData = param.Value as Byte[];

                    for (int i = 0; i < responseData.Length; i++)
                    {
                        int newPos = (i % 2 == 0) ? i + 1 : i - 1;
                        messageStream[newPos] = responseData[i];
                    }
                    break;

                case "String":
                    // Example: "ABC" with Length 4 becomes 'B', 'A', 0, 'C'.
                    char[] c = Convert.ToString(param.Value).ToCharArray();
                    messageStream = new byte[param.Length];
                    for (int i = 0; i < c.Length; i++)
                    {
                        // Swaps each character pair to match the device's 16-bit word order. A
                        // string of odd length writes its last character one beyond its own
                        // length, unless that is past the end of the buffer.
                        int newPos = (i % 2 == 0) ? (i + 1 < messageStream.Length ? i + 1 : i) : i - 1;
                        messageStream[newPos] = (byte)c[i];
                    }
                    break;

                case "UInt32":
                    Byte[] messageStreamUInt32 = BitConverter.GetBytes(Convert.ToUInt32(param.Value));
                    messageStream[0] = messageStreamUInt32[2];
                    messageStream[1] = messageStreamUInt32[3];
                    messageStream[2] = messageStreamUInt32[0];
                    messageStream[3] = messageStreamUInt32[1];
                    break;


                case "UInt16":
                    Byte[] messageStreamUInt16 = BitConverter.GetBytes(Convert.ToUInt16(param.Value));
                    Array.Copy(messageStreamUInt16, 0, messageStream, 0, param.Length);
                    break;

                case "ULong":
                    // The low 32 bits come first and the high 32 bits second, each as two
                    // little-endian words with the high word first; Length must be at least 8.
                    Byte[] messageStreamULong = BitConverter.GetBytes(Convert.ToUInt64(param.Value));
                    messageStream[0] = messageStreamULong[2];
                    messageStream[1] = messageStreamULong[3];
                    messageStream[2] = messageStreamULong[0];
                    messageStream[3] = messageStreamULong[1];
                    messageStream[4] = messageStreamULong[6];
                    messageStream[5] = messageStreamULong[7];
                    messageStream[6] = messageStreamULong[4];
                    messageStream[7] = messageStreamULong[5];
                    break;

                default:
                    throw new NotImplementedException("Data Type not implemented");
            }


            return messageStream;
        }





        /// <summary>
        /// Unpacks a single parameter value. The single parameter value is obtained from the incoming data buffer
        /// Updates the value in the parameter object
        /// </summary>
        /// <param name="dataBuffer">The data buffer in which the value is located</param>
        /// <param name="param">The parameter that needs to be updated with the received parameter from the data buffer</param>
        public static object Unpack(byte[] dataBuffer, Parameter param, ILogger logger)
        {
            _Log = logger;

            object value = null;

            Guard.CollectionNotNullOrEmpty(dataBuffer, "dataBuffer");
            if (dataBuffer == null)
            {
                _Log.Debug("Unpack : dataBuffer is NULL. ");
                return value;
            }

            // Each case writes param.Value before it is returned, so the parameter object is
            // updated as a side effect.
            string dataType = param.DataType;

            switch (dataType)
            {
                case "Bool":
                    // Only a byte of exactly 1 is true; 0, 2 or 0xFF all read as false.
                    param.Value = dataBuffer[0] == 1;
                    break;

                case "Byte":
                    param.Value = dataBuffer[0];
                    break;

                case "Float":
                    // The first four bytes are copied in reverse into a new array, so dataBuffer
                    // itself is left as it was; 3F 80 00 00 gives 1.0f.
                    Byte[] messageStreamFloat = new Byte[4];
                    messageStreamFloat[0] = dataBuffer[3];
                    messageStreamFloat[1] = dataBuffer[2];
                    messageStreamFloat[2] = dataBuffer[1];
                    messageStreamFloat[3] = dataBuffer[0];
                    param.Value = BitConverter.ToSingle(messageStreamFloat, 0);
                    break;

                case "Int16":
                    // Array.Reverse works in place, so the caller's buffer is left reversed;
                    // BitConverter then reads its first two bytes in host order. A buffer FF FE
                    // yields -2.
                    Array.Reverse(dataBuffer);
                    param.Value = BitConverter.ToInt16(dataBuffer, 0);
                    break;

                case "Int24":
                    uint intdat = 0;

                    // Make the first byte index as Most Significant Byte.
                    for (int pos = 0, byteIndex = 0; byteIndex < 3; pos++, byteIndex++)
                    {
                        // No sign bit is extended, so FF FF FF gives 16777215 rather than -1.
                        intdat <<= 8;
                        intdat |= dataBuffer[pos];
                    }

                    // The result is boxed as uint, not int.
                    param.Value = intdat;
                    break;

                case "Int32":
                    //------------------------------------------------
                    // Big Endian to Little Endian conversion
                    //------------------------------------------------
                    intdat = 0;

                    // Make the first byte index as Most Significant Byte.
                    for (int pos = 0, byteIndex = 0; byteIndex < 4; pos++, byteIndex++)
                    {
                        intdat <<= 8;
                        intdat |= dataBuffer[pos];
                    }

                    // unchecked keeps the bit pattern, so FF FF FF FE gives -2 instead of an
                    // overflow.
                    param.Value = unchecked((int)intdat);
                    break;

                case "Packed":
                    // Reads param.Length bytes, so dataBuffer must hold at least that many; every
                    // three bytes give four characters, so Length 6 gives up to eight.
                    byte[] packedMessageStream = new byte[param.Length];
                    int unpackedBufferLength = (param.Length * 4) / 3;
                    char[] unpackedBuffer = new char[unpackedBufferLength];
                    int unpackedChars = param.Length;

                    System.Array.Copy(dataBuffer, 0, packedMessageStream, 0, packedMessageStream.Length);

                    int outputBufferPos = 0;
                    int inputBufferPos = 0;

                    while (inputBufferPos < packedMessageStream.Length)
                    {
                        int unpackBufferEndPos = inputBufferPos + 3;
                        uint packedGroup = 0;
                        for (; inputBufferPos < unpackBufferEndPos; inputBufferPos++)
                        {
                            packedGroup <<= 8;
                            packedGroup |= packedMessageStream[inputBufferPos];
                        }
                        // The extra shift moves the 24 bits to the top of the uint, so each pass
                        // takes bits 26-31 as the next six-bit code.
                        packedGroup <<= 8;
                        for (int j = 0; j < 4; j++)
                        {
                            byte c = (byte)((packedGroup & (0xFC000000)) >> 26);
                            // Codes with bit 0x20 set stay in 0x20-0x3F (space, digits,
                            // punctuation); the others gain 0x40 and land in 0x40-0x5F, the
                            // upper-case letters and a few symbols, so 0x01 becomes 'A'.
                            c = ((c & 0x20) == 0x20) ? c : (Byte)(c | 0x40);
                            unpackedBuffer[outputBufferPos] = (char)c;
                            packedGroup <<= 6;
                            outputBufferPos++;
                        }
                    }

                    // TrimEnd(null) drops trailing white space, which removes the spaces Pack
                    // added as padding.
                    param.Value = new String(unpackedBuffer).TrimEnd(null);
                    break;

                case "String":
                    char[] characters = new char[dataBuffer.Length];
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        // Each byte becomes the character with the same code; spaces and NULs are
                        // then trimmed from both ends.
                        characters[i] = (char)dataBuffer[i];
                    }

                    param.Value = new string(characters).Trim(new char[] { ' ', '\0' });
                    break;

                case "UInt16":
                    // Like Int16, this reverses the whole buffer in place, so with a longer buffer
                    // the value is taken from its last two bytes read big-endian.
                    Array.Reverse(dataBuffer);
                    param.Value = BitConverter.ToUInt16(dataBuffer, 0);
                    break;

                case "UInt32":
                    Array.Reverse(dataBuffer);
                    param.Value = BitConverter.ToUInt32(dataBuffer, 0);
                    break;

                case "ULong":
                    Array.Reverse(dataBuffer);
                    param.Value = BitConverter.ToUInt64(dataBuffer, 0);

                    break;

                default:
                    // Unknown types throw System.Exception here, not the NotImplementedException
                    // of the pack methods.
                    throw new System.Exception("Case not found Invalid or uncompleted data type");
            }

            value = param.Value;
            return value;
        }


        /// <summary>
        /// Unpacks a single parameter value. The single parameter value is obtained from the incoming data buffer
        /// Updates the value in the parameter object
        /// </summary>
        /// <param name="dataBuffer">The data buffer in which the value is located</param>
        /// <param name="param">The parameter that needs to be updated with the received parameter from the data buffer</param>
        public static object UnpackCIP(byte[] dataBuffer, Parameter param, ILogger logger, int floatdoublebyteorder = 1)
        {
            _Log = logger;

            object value = null;

            Guard.CollectionNotNullOrEmpty(dataBuffer, "dataBuffer");
            if (dataBuffer == null)
            {
                _Log.Debug("Unpack : dataBuffer is NULL.");
                return value;
            }

            string dataType = param.DataType;

            switch (dataType)
            {
                case "Bool":
                    // Position -1 reads a four-byte buffer as the float PackCIP writes, non-zero
                    // meaning true, and compares a shorter one's first byte with 1. Otherwise it
                    // tests bit Position (0-7) of that byte.
                    param.Value = (param.Position == -1) ? ((dataBuffer.Length >= 4) ? BitConverter.ToSingle(dataBuffer, 0) != 0f : dataBuffer[0] == 1) : GetBit(dataBuffer[0], param.Position);
                    break;

                case "Byte":
                    param.Value = dataBuffer[0];
                    break;

                case "Float":
                    // Reads the first four bytes through the order table, undoing what
                    // ConvertFloatToDevice does with the same index.
                    param.Value = ConvertFloatToHost(dataBuffer, floatdoublebyteorder);
                    break;

                case "Double":
                    param.Value = ConvertDoubleToHost(dataBuffer, floatdoublebyteorder);
                    break;

                case "Int16":
                    // Host-order read of the first two bytes, so FE FF gives -2, matching PackCIP.
                    param.Value = BitConverter.ToInt16(dataBuffer, 0);
                    break;

                case "Int24":
                    uint intdat = 0;
                    // Undoes PackCIP's layout: 34 12 56 reads as 0x123456 and any fourth byte is
                    // ignored. The result is a uint, so negative values come back as large
                    // positives.
                    intdat |= dataBuffer[1];
                    intdat <<= 8;
                    intdat |= dataBuffer[0];
                    intdat <<= 8;
                    intdat |= dataBuffer[2];
                    param.Value = intdat;
                    break;

                case "Int32":
                    byte[] int32Bytes = new byte[4];
                    // Restores host order from the high-word-first layout: 22 11 44 33 becomes 44
                    // 33 22 11, which is 0x11223344.
                    int32Bytes[0] = dataBuffer[2];
                    int32Bytes[1] = dataBuffer[3];
                    int32Bytes[2] = dataBuffer[0];
                    int32Bytes[3] = dataBuffer[1];
                    param.Value = BitConverter.ToInt32(int32Bytes, 0);
                    break;

                case "Packed":
                    // Returns the raw bytes with each pair swapped, not text; the buffer needs an
                    // even length, because an odd last byte maps past the end of b.
                    byte[] b = new byte[dataBuffer.Length];
                    for (int j = 0; j < dataBuffer.Length; j++)
                    {
                        int newPos = (j % 2 == 0) ? j + 1 : j - 1;
                        b[newPos] = dataBuffer[j];
                    }
                    param.Value = b;
                    break;

                case "String":
                    char[] characters = new char[dataBuffer.Length];
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        // The last byte of an odd length, a single byte too, has no partner to
                        // swap with.
                        int newPos = (i % 2 == 0) ? (i + 1 < dataBuffer.Length ? i + 1 : i) : i - 1;
                        characters[newPos] = (char)dataBuffer[i];
                    }

                    param.Value = new string(characters).Trim(new char[] { ' ', '\0' });
                    break;

                case "UInt16":
                    param.Value = BitConverter.ToUInt16(dataBuffer, 0);
                    break;

                case "UInt32":
                    byte[] uint32Bytes = new byte[4];
                    uint32Bytes[0] = dataBuffer[2];
                    uint32Bytes[1] = dataBuffer[3];
                    uint32Bytes[2] = dataBuffer[0];
                    uint32Bytes[3] = dataBuffer[1];
                    param.Value = BitConverter.ToUInt32(uint32Bytes, 0);
                    break;

                case "ULong":
                    // Inverse of PackCIP's ULong layout: each 32-bit half gets its two words
                    // swapped back into host order.
                    byte[] uint64Bytes = new byte[8];
                    uint64Bytes[0] = dataBuffer[2];
                    uint64Bytes[1] = dataBuffer[3];
                    uint64Bytes[2] = dataBuffer[0];
                    uint64Bytes[3] = dataBuffer[1];
                    uint64Bytes[4] = dataBuffer[6];
                    uint64Bytes[5] = dataBuffer[7];
                    uint64Bytes[6] = dataBuffer[4];
                    uint64Bytes[7] = dataBuffer[5];
                    param.Value = BitConverter.ToUInt64(uint64Bytes, 0);
                    break;

                default:
                    throw new System.Exception("Case not found Invalid or uncompleted data type");
            }

            value = param.Value;
            return value;
        }


        /// <summary>
        /// Shared by every call; each public method overwrites it with its logger argument before
        /// any logging.
        /// </summary>
        private static ILogger _Log = new Logger(LogManager.GetCurrentClassLogger());

        /// <summary>
        /// Each entry is a byte permutation for the four float bytes: its lowest byte names the
        /// host-order byte placed at device index 1, the next at index 0, then at 3, then at 2.
        /// Valid indices are 0 to 3.
        /// </summary>
        private static uint[] m_FloatByteOrders = { 0x00010203, 0x02030001, 0x01000302, 0x03020100 };

        /// <summary>
        /// Same scheme for the eight double bytes: device indices 1, 0, 3, 2, 5, 4, 7, 6 take their
        /// host bytes from successive bytes of the entry, lowest first. Valid indices are 0 to 7.
        /// </summary>
        private static ulong[] m_DoubleByteOrders = { 
            0x0001020304050607UL, 0x0203000106070405UL, 0x0100030205040706UL, 0x0302010007060504UL,
		    0x0405060700010203UL,
		    0x0607040502030001UL,
		    0x0504070601000302UL,
		    0x0706050403020100UL
        };

        /// <summary>
        /// Exact inverse of ConvertFloatToDevice for the same index: each device byte is written
        /// back to the host position its table byte names. With index 1 every byte stays in place,
        /// and the buffer must hold four bytes.
        /// </summary>
        private static float ConvertFloatToHost(byte[] messageStream, int floatorder)
        {
            byte[] fw = new byte[4];
            uint order = m_FloatByteOrders[floatorder];
            fw[(int)order & 0xFF] = messageStream[1];
            fw[(int)(order >> 8) & 0xFF] = messageStream[0];
            fw[(int)(order >> 16) & 0xFF] = messageStream[3];
            fw[(int)(order >> 24)] = messageStream[2];

            return BitConverter.ToSingle(fw, 0);
        }

        /// <summary>
        /// Inverse of ConvertDoubleToDevice; with index 1 the two 32-bit halves swap back. The
        /// buffer must hold eight bytes.
        /// </summary>
        private static double ConvertDoubleToHost(byte[] messageStream, int doubleorder)
        {
            byte[] da = new byte[8];

            ulong order = m_DoubleByteOrders[doubleorder];
            da[order & 0xFF] = messageStream[1];
            da[(order >> 8) & 0xFF] = messageStream[0];
            da[(order >> 16) & 0xFF] = messageStream[3];
            da[(order >> 24) & 0xFF] = messageStream[2];
            da[(order >> 32) & 0xFF] = messageStream[5];
            da[(order >> 40) & 0xFF] = messageStream[4];
            da[(order >> 48) & 0xFF] = messageStream[7];
            da[(order >> 56)] = messageStream[6];

            return BitConverter.ToDouble(da, 0);
        }

        /// <summary>
        /// Trace with index 1, entry 0x02030001: fb[1]=fw[1], fb[0]=fw[0], fb[3]=fw[3],
        /// fb[2]=fw[2], so the host bytes go out unchanged.
        /// </summary>
        private static byte[] ConvertFloatToDevice(float value, int floatbyteorder)
        {
            byte[] fw = BitConverter.GetBytes(value);

            byte[] fb = new byte[4];
            uint order = m_FloatByteOrders[floatbyteorder];
            fb[1] = fw[(int)order & 0xFF];
            fb[0] = fw[(int)(order >> 8) & 0xFF];
            fb[3] = fw[(int)(order >> 16) & 0xFF];
            fb[2] = fw[(int)(order >> 24)];

            return fb;
        }

        /// <summary>
        /// With index 1, device bytes 0-3 come from host bytes 4-7 and device bytes 4-7 from host
        /// bytes 0-3, each half keeping its own order.
        /// </summary>
        private static byte[] ConvertDoubleToDevice(double value, int doublebyteorder)
        {
            byte[] da = BitConverter.GetBytes(value);

            byte[] db = new byte[8];
            ulong order = m_DoubleByteOrders[doublebyteorder];
            db[1] = da[order & 0xFF];
            db[0] = da[(order >> 8) & 0xFF];
            db[3] = da[(order >> 16) & 0xFF];
            db[2] = da[(order >> 24) & 0xFF];
            db[5] = da[(order >> 32) & 0xFF];
            db[4] = da[(order >> 40) & 0xFF];
            db[7] = da[(order >> 48) & 0xFF];
            db[6] = da[(order >> 56)];

            return db;
        }

        /// <summary>
        /// Bit is counted from Right to Left
        /// </summary>
        private static bool GetBit(byte x, int bitnum)
        {
            // Bit 0 is the least significant: in 0x05 bits 0 and 2 are set, so bit 2 gives true
            // and bit 1 gives false. UnpackCIP calls this with any Position other than -1, so a
            // Position above 7 throws.
            if (bitnum < 0 || bitnum > 7)
                throw new ArgumentOutOfRangeException("Invalid bit number");
            return (x & (1 << bitnum)) != 0;
        }


        /// <summary>
        /// Changes the caller's byte through ref: setting bit 1 on 0x05 gives 0x07, and clearing
        /// bit 0 gives 0x04. The mask ~(1 &lt;&lt; bitnum) is computed as an int and then cut to a
        /// byte.
        /// </summary>
        private static void SetBit(ref byte x, int bitnum, bool val)
        {
            if (bitnum < 0 || bitnum > 7)
                throw new ArgumentOutOfRangeException("Invalid bit number");
            if (val)
                x |= (byte)(1 << bitnum);
            else
                x &= (byte)(~(1 << bitnum));
        }


    }
}
