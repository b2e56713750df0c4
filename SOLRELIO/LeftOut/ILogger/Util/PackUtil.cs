/*
 * Converts a Parameter's Value to and from raw bytes, choosing the layout from its DataType string
 * and sizing buffers from its Length. Pack and Unpack share one wire form. In it, multi-byte
 * numbers are most significant byte first (on a little-endian host for the Pack side), strings
 * take one byte per character, and Packed text is squeezed to six bits per character, four
 * characters to every three bytes. PackCIP and UnpackCIP share a second form: BitConverter's
 * native order, a shuffled Int24, byte-pair-swapped strings, and a Bool that may be a float or a
 * single bit chosen by Position. The Unpack methods store the decoded value in param.Value as well
 * as returning it, and an unknown data type throws.
 */
using System;
using System.Text;
using SOLRELIO.Core;

namespace SOLRELIO.Util
{
    public static class PackUtil
    {
        /// <summary>
        /// Static and overwritten at the start of each public method, so it holds whichever logger
        /// was passed by the most recent call from any caller.
        /// </summary>
        private static ILogger _Log;

        /// <summary>
        /// The result is a new buffer of param.Length bytes, or null when Value is null. The Float,
        /// Int16, Int24, Int32, UInt16 and UInt32 cases reverse BitConverter's bytes and then copy
        /// the first Length of them. If Length is smaller than the type's width, only the high
        /// bytes are kept; if it is larger than the width, Array.Copy throws ArgumentException.
        /// </summary>
        public static byte[] Pack(Parameter param, ILogger logger)
        {
            _Log = logger;
            byte[] dataBuffer;
            // A null Value is logged and returns null before DataType is looked at, so an
            // unsupported type with a null value does not throw.
            if (param.Value == null)
            {
                _Log.Debug(string.Concat(new object[]
				{
					" Pack : Param Value is NULL for ",
					param.Value,
					""
				}));
                dataBuffer = null;
            }
            else
            {
                // The new array is zero-filled, so any byte a case does not write stays 0. Bool
                // and Byte need a Length of at least 1.
                dataBuffer = new byte[param.Length];
                string dataType = param.DataType;
                // A null DataType matches no case label and falls to default, which throws like
                // any other unknown name.
                switch (dataType)
                {
                    case "Bool":
                        // Convert.ToBoolean takes a bool, a number (non-zero is true) or the text
                        // "True" or "False"; any other string throws FormatException.
                        if (Convert.ToBoolean(param.Value))
                        {
                            dataBuffer[0] = 1;
                        }
                        else
                        {
                            dataBuffer[0] = 0;
                        }
                        break;
                    case "Byte":
                        // Values outside 0 to 255 make Convert.ToByte throw OverflowException.
                        dataBuffer[0] = Convert.ToByte(param.Value);
                        break;
                    case "Float":
                        {
                            byte[] floatBytes = BitConverter.GetBytes(Convert.ToSingle(param.Value));
                            Array.Reverse(floatBytes);
                            Array.Copy(floatBytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Int24":
                        {
                            int int24Value = Convert.ToInt32(param.Value);
                            byte[] int24Bytes = BitConverter.GetBytes(int24Value);
                            Array.Reverse(int24Bytes);
                            // Skipping index 1 drops the top byte of the reversed int. For
                            // example, 0x123456 reverses to 00 12 34 56, and a Length of 3 copies
                            // 12 34 56.
                            Array.Copy(int24Bytes, 1, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Int32":
                        {
                            int int32Value = Convert.ToInt32(param.Value);
                            byte[] int32Bytes = BitConverter.GetBytes(int32Value);
                            Array.Reverse(int32Bytes);
                            Array.Copy(int32Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Int16":
                        {
                            short int16Value = Convert.ToInt16(param.Value);
                            byte[] int16Bytes = BitConverter.GetBytes(int16Value);
                            Array.Reverse(int16Bytes);
                            Array.Copy(int16Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Packed":
                        {
                            // A Value that is not a string throws InvalidCastException here, and
                            // ToUpper maps lower-case letters onto the same six-bit codes as
                            // capitals.
                            string text = (string)param.Value;
                            text = text.ToUpper();
                            // The number of six-bit characters that fit in Length bytes; for
                            // example, Length 6 gives 48 / 6 = 8 characters, which takes two
                            // passes of the loop below.
                            int charCount = param.Length * 8 / 6;
                            byte[] textBytes = new byte[text.Length];
                            char[] textChars = text.ToCharArray();
                            int outIndex = 0;
                            int i = 0;
                            while (i < text.Length)
                            {
                                textBytes[i] = ((i < text.Length) ? ((byte)textChars[i]) : (byte)32);
                                i++;
                            }
                            int j = 0;
                            // Each pass shifts four six-bit codes into a 24-bit word and writes
                            // three bytes, so the buffer fills exactly when Length is a multiple
                            // of three. For example, "AB" with Length 3 gives codes 1, 2, 32, 32,
                            // the word 0x042820 and the bytes 04 28 20.
                            while (charCount > 0)
                            {
                                uint word = 0u;
                                for (int k = 0; k < 4; k++)
                                {
                                    word <<= 6;
                                    if (j < text.Length)
                                    {
                                        word |= (uint)(textBytes[j] & 63);
                                    }
                                    else
                                    {
                                        // Past the end of the text, 32 is used, which is also the
                                        // six-bit code of a space character, so short text is
                                        // padded with blanks.
                                        word |= 32u;
                                    }
                                    j++;
                                }
                                byte[] wordBytes = BitConverter.GetBytes(word);
                                // On a little-endian host, GetBytes puts the low byte at index 0,
                                // so reading indexes 2 down to 0 writes the 24-bit word most
                                // significant byte first.
                                for (int l = 2; l >= 0; l--)
                                {
                                    dataBuffer[outIndex] = wordBytes[l];
                                    outIndex++;
                                }
                                charCount -= 4;
                            }
                            break;
                        }
                    case "String":
                        {
                            char[] stringChars = Convert.ToString(param.Value).ToCharArray();
                            // The buffer is reallocated here, so the string case always starts
                            // from zeros. Characters are cast to one byte each, keeping only their
                            // low eight bits.
                            dataBuffer = new byte[param.Length];
                            // Shorter text leaves trailing zero bytes. Text with more characters
                            // than Length throws IndexOutOfRangeException.
                            for (int m = 0; m < stringChars.Length; m++)
                            {
                                dataBuffer[m] = (byte)stringChars[m];
                            }
                            break;
                        }
                    case "UInt32":
                        {
                            uint uint32Value = Convert.ToUInt32(param.Value);
                            byte[] uint32Bytes = BitConverter.GetBytes(uint32Value);
                            Array.Reverse(uint32Bytes);
                            Array.Copy(uint32Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "UInt16":
                        {
                            ushort uint16Value = Convert.ToUInt16(param.Value);
                            byte[] uint16Bytes = BitConverter.GetBytes(uint16Value);
                            Array.Reverse(uint16Bytes);
                            Array.Copy(uint16Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    default:
                        throw new NotImplementedException("Data Type not implemented");
                }
            }
            return dataBuffer;
        }

        /// <summary>
        /// Takes the same Value, Length and DataType inputs as Pack, and returns null in the same
        /// way. Here, however, numbers keep BitConverter's native order with no reversal, which is
        /// least significant byte first on a little-endian host. The Int24, Packed and String cases
        /// use the layouts that UnpackCIP reads back.
        /// </summary>
        public static byte[] PackCIP(Parameter param, ILogger logger)
        {
            _Log = logger;
            byte[] dataBuffer;
            if (param.Value == null)
            {
                _Log.Debug(string.Concat(new object[]
				{
					" Pack : Param Value is NULL for ",
					param.Value,
					""
				}));
                dataBuffer = null;
            }
            else
            {
                dataBuffer = new byte[param.Length];
                string dataType = param.DataType;
                switch (dataType)
                {
                    case "Bool":
                        // Position -1 with four or more bytes marks a Bool stored as a four-byte
                        // float rather than a single byte, as UnpackCIP reads it.
                        if (param.Position == -1 && param.Length >= 4)
                        {
                            byte[] boolBytes = BitConverter.GetBytes(Convert.ToSingle(param.Value));
                            Array.Copy(boolBytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                        if (Convert.ToBoolean(param.Value))
                        {
                            dataBuffer[0] = 1;
                        }
                        else
                        {
                            dataBuffer[0] = 0;
                        }
                        break;
                    case "Byte":
                        dataBuffer[0] = Convert.ToByte(param.Value);
                        break;
                    case "Float":
                        {
                            byte[] floatBytes = BitConverter.GetBytes(Convert.ToSingle(param.Value));
                            // For example, 1.0f is 0x3F800000, so on a little-endian host the
                            // buffer becomes 00 00 80 3F.
                            Array.Copy(floatBytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Int24":
                        {
                            int int24Value = Convert.ToInt32(param.Value);
                            byte[] int24Bytes = BitConverter.GetBytes(int24Value);
                            // This case ignores Length and always returns four bytes in the order
                            // 1, 2, 0, 3 of the little-endian int. For example, 0x123456 gives 34
                            // 12 56 00, which UnpackCIP turns back into 0x123456.
                            dataBuffer = new byte[4];
                            dataBuffer[0] = int24Bytes[1];
                            dataBuffer[1] = int24Bytes[2];
                            dataBuffer[2] = int24Bytes[0];
                            dataBuffer[3] = int24Bytes[3];
                            break;
                        }
                    case "Int32":
                        {
                            int int32Value = Convert.ToInt32(param.Value);
                            byte[] int32Bytes = BitConverter.GetBytes(int32Value);
                            Array.Copy(int32Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Int16":
                        {
                            short int16Value = Convert.ToInt16(param.Value);
                            byte[] int16Bytes = BitConverter.GetBytes(int16Value);
                            Array.Copy(int16Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "Packed":
                        {
                            string text = (string)param.Value;
                            text = text.ToUpper();
                            // The text is grouped exactly as in Pack. With the byte order
                            // described below, "AB" with Length 3 comes out as 20 28 04.
                            int charCount = param.Length * 8 / 6;
                            byte[] textBytes = new byte[text.Length];
                            char[] textChars = text.ToCharArray();
                            int i = 0;
                            int j = 0;
                            while (i < text.Length)
                            {
                                textBytes[i] = ((i < text.Length) ? ((byte)textChars[i]) : (byte)32);
                                i++;
                            }
                            int outIndex = 0;
                            while (charCount > 0)
                            {
                                uint word = 0u;
                                for (int k = 0; k < 4; k++)
                                {
                                    word <<= 6;
                                    if (j < text.Length)
                                    {
                                        word |= (uint)(textBytes[j] & 63);
                                    }
                                    else
                                    {
                                        word |= 32u;
                                    }
                                    j++;
                                }
                                byte[] wordBytes = BitConverter.GetBytes(word);
                                // After the reverse, indexes 3..1 hold the word's low three bytes
                                // in little-endian order, so the output is least significant byte
                                // first.
                                Array.Reverse(wordBytes);
                                for (int l = 3; l >= 1; l--)
                                {
                                    dataBuffer[outIndex] = wordBytes[l];
                                    outIndex++;
                                }
                                charCount -= 4;
                            }
                            break;
                        }
                    case "String":
                        {
                            char[] stringChars = Convert.ToString(param.Value).ToCharArray();
                            dataBuffer = new byte[param.Length];
                            for (int m = 0; m < stringChars.Length; m++)
                            {
                                // Characters are swapped within each pair of bytes. For example,
                                // "ABC" with Length 4 gives B, A, 0, C, so odd-length text needs
                                // one spare byte after it.
                                int swappedIndex = (m % 2 == 0) ? (m + 1) : (m - 1);
                                dataBuffer[swappedIndex] = (byte)stringChars[m];
                            }
                            break;
                        }
                    case "UInt32":
                        {
                            uint uint32Value = Convert.ToUInt32(param.Value);
                            byte[] uint32Bytes = BitConverter.GetBytes(uint32Value);
                            Array.Copy(uint32Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    case "UInt16":
                        {
                            ushort uint16Value = Convert.ToUInt16(param.Value);
                            byte[] uint16Bytes = BitConverter.GetBytes(uint16Value);
                            Array.Copy(uint16Bytes, 0, dataBuffer, 0, param.Length);
                            break;
                        }
                    default:
                        throw new NotImplementedException("Data Type not implemented");
                }
            }
            return dataBuffer;
        }

        /// <summary>
        /// Decodes from the front of dataBuffer and writes the result into param.Value before
        /// returning it. The Int16, UInt16 and UInt32 cases reverse the caller's array in place, so
        /// the buffer is changed after those calls.
        /// </summary>
        public static object Unpack(byte[] dataBuffer, Parameter param, ILogger logger)
        {
            _Log = logger;
            Guard.CollectionNotNullOrEmpty(dataBuffer, "dataBuffer");
            object result = null;
            if (dataBuffer == null)
            {
                _Log.Debug("Unpack : dataBuffer is NULL. ");
                result = null;
            }
            else
            {
                string dataType = param.DataType;
                switch (dataType)
                {
                    case "Bool":
                        // Only a first byte of exactly 1 reads as true; 2 or 255 reads as false.
                        param.Value = dataBuffer[0] == 1;
                        break;
                    case "Byte":
                        param.Value = dataBuffer[0];
                        break;
                    case "Float":
                        {
                            // This copies the first four bytes in reverse into a new array, so
                            // unlike the Int16 case it leaves dataBuffer unchanged. For example,
                            // 3F 80 00 00 gives 1.0f.
                            byte[] floatBytes = new byte[4];
                            floatBytes[0] = dataBuffer[3];
                            floatBytes[1] = dataBuffer[2];
                            floatBytes[2] = dataBuffer[1];
                            floatBytes[3] = dataBuffer[0];
                            param.Value = BitConverter.ToSingle(floatBytes, 0);
                            break;
                        }
                    case "Int16":
                        // The whole array is reversed before reading index 0, so the value comes
                        // from the buffer's last two bytes, read most significant byte first. For
                        // a two-byte buffer, that is the whole buffer.
                        Array.Reverse(dataBuffer);
                        param.Value = BitConverter.ToInt16(dataBuffer, 0);
                        break;
                    case "Int24":
                        {
                            uint int24Value = 0u;
                            int j = 0;
                            int i = 0;
                            // The first three bytes are read most significant first into an
                            // unsigned value with no sign extension. For example, 12 34 56 gives
                            // 0x123456, and FF FF FF gives 16777215.
                            while (i < 3)
                            {
                                int24Value <<= 8;
                                int24Value |= (uint)dataBuffer[j++];
                                i++;
                            }
                            param.Value = int24Value;
                            break;
                        }
                    case "Int32":
                        {
                            uint int32Value = 0u;
                            int byteIndex = 0;
                            int k = 0;
                            while (k < 4)
                            {
                                int32Value <<= 8;
                                int32Value |= (uint)dataBuffer[byteIndex++];
                                k++;
                            }
                            // The first four bytes are read most significant first, and the
                            // unchecked cast keeps the bit pattern. For example, FF FF FF FE gives
                            // -2.
                            param.Value = unchecked((int)int32Value);
                            break;
                        }
                    case "Packed":
                        {
                            // Length bytes are taken from the front of dataBuffer, which must hold
                            // at least that many, or Array.Copy throws.
                            byte[] packedBytes = new byte[param.Length];
                            // Four characters come from each three bytes; for example, Length 3
                            // gives a 4-character array.
                            int charCount = param.Length * 4 / 3;
                            char[] chars = new char[charCount];
                            int length = param.Length;
                            Array.Copy(dataBuffer, 0, packedBytes, 0, packedBytes.Length);
                            int charIndex = 0;
                            for (int start = 0; start < length; start += 3)
                            {
                                uint word = 0u;
                                for (int index = start; index < start + 3; index++)
                                {
                                    word <<= 8;
                                    word |= packedBytes[index];
                                }
                                // The extra shift moves the 24 bits to the top of the 32-bit word,
                                // so each step below reads the highest six bits and then shifts
                                // them out.
                                word <<= 8;
                                for (int m = 0; m < 4; m++)
                                {
                                    // The mask keeps the top six bits, and the shift by 26 brings
                                    // them down to a value from 0 to 63.
                                    byte b = (byte)((word & 4227858432u) >> 26);
                                    // Codes 32 to 63 stay as they are (space, digits and
                                    // punctuation); codes 0 to 31 get 64 added, giving '@' and 'A'
                                    // to '_'. For example, 04 28 20 yields 'A', 'B', ' ', ' '.
                                    b = (((b & 32) == 32) ? b : (byte)(b | 64));
                                    chars[charIndex] = (char)b;
                                    word <<= 6;
                                    charIndex++;
                                }
                            }
                            // Trailing spaces from the padding are removed, so the bytes written
                            // by Pack for "AB" come back as "AB".
                            param.Value = new string(chars).TrimEnd();
                            break;
                        }
                    case "String":
                        {
                            char[] stringChars = new char[dataBuffer.Length];
                            for (int n = 0; n < dataBuffer.Length; n++)
                            {
                                stringChars[n] = (char)dataBuffer[n];
                            }
                            string text = new string(stringChars);
                            // Both leading and trailing spaces and zero bytes are removed, so the
                            // zero fill written by Pack does not reach the result.
                            param.Value = text.Trim(new char[]
                            {
                                ' ',
                                '\0'
                            });
                            break;
                        }
                    case "UInt16":
                        // These reversals also change the caller's buffer, as in the Int16 case,
                        // and the value is read from its last bytes.
                        Array.Reverse(dataBuffer);
                        param.Value = BitConverter.ToUInt16(dataBuffer, 0);
                        break;
                    case "UInt32":
                        Array.Reverse(dataBuffer);
                        param.Value = BitConverter.ToUInt32(dataBuffer, 0);
                        break;
                    default:
                        throw new Exception("Case not found Invalid or uncompleted data type");
                }
                result = param.Value;
            }
            return result;
        }

        /// <summary>
        /// Reads the layouts that PackCIP writes: numbers in BitConverter's native order from index
        /// 0, with the buffer left unchanged.
        /// </summary>
        public static object UnpackCIP(byte[] dataBuffer, Parameter param, ILogger logger)
        {
            _Log = logger;
            Guard.CollectionNotNullOrEmpty(dataBuffer, "dataBuffer");
            object result = null;
            if (dataBuffer == null)
            {
                _Log.Debug("Unpack : dataBuffer is NULL. ");
                result = null;
            }
            else
            {
                string dataType = param.DataType;
                switch (dataType)
                {
                    // A Position other than -1 and outside 0 to 7 makes GetBit throw
                    // ArgumentOutOfRangeException.
                    case "Bool":
                        // With Position -1 a four-byte buffer is read as a float, non-zero meaning
                        // true, and a shorter one needs its first byte equal to 1; otherwise the
                        // single bit at Position (0 to 7) is read.
                        param.Value = ((param.Position == -1) ? ((dataBuffer.Length >= 4) ? (BitConverter.ToSingle(dataBuffer, 0) != 0f) : (dataBuffer[0] == 1)) : PackUtil.GetBit(dataBuffer[0], param.Position));
                        break;
                    case "Byte":
                        param.Value = dataBuffer[0];
                        break;
                    case "Float":
                        param.Value = BitConverter.ToSingle(dataBuffer, 0);
                        break;
                    case "Int16":
                        param.Value = BitConverter.ToInt16(dataBuffer, 0);
                        break;
                    case "Int24":
                        {
                            uint int24Value = 0u;
                            // This reverses the PackCIP shuffle. Bytes 34 12 56 give (0x12 << 16)
                            // | (0x34 << 8) | 0x56 = 0x123456.
                            int24Value |= (uint)dataBuffer[1];
                            int24Value <<= 8;
                            int24Value |= (uint)dataBuffer[0];
                            int24Value <<= 8;
                            int24Value |= (uint)dataBuffer[2];
                            param.Value = int24Value;
                            break;
                        }
                    case "Int32":
                        param.Value = BitConverter.ToInt32(dataBuffer, 0);
                        break;
                    case "Packed":
                        // Packed is decoded here as plain text in Encoding.Default with trailing
                        // whitespace trimmed; no six-bit unpacking happens on this path.
                        param.Value = Encoding.Default.GetString(dataBuffer).TrimEnd();
                        break;
                    case "String":
                        {
                            char[] stringChars = new char[dataBuffer.Length];
                            for (int i = 0; i < dataBuffer.Length; i++)
                            {
                                // Undoes the pair swap from PackCIP. The last byte of an odd-length
                                // buffer has no partner and stays in place.
                                int swappedIndex = (i % 2 == 0) ? (i + 1 < dataBuffer.Length ? i + 1 : i) : (i - 1);
                                stringChars[swappedIndex] = (char)dataBuffer[i];
                            }
                            string text = new string(stringChars);
                            param.Value = text.Trim(new char[]
                            {
                                ' ',
                                '\0'
                            });
                            break;
                        }
                    case "UInt16":
                        param.Value = BitConverter.ToUInt16(dataBuffer, 0);
                        break;
                    case "UInt32":
                        param.Value = BitConverter.ToUInt32(dataBuffer, 0);
                        break;
                    default:
                        throw new Exception("Case not found Invalid or uncompleted data type");
                }
                result = param.Value;
            }
            return result;
        }

        /// <summary>
        /// Tests one bit, 0 being the least significant; for example, 0x05 has bits 0 and 2 set, so
        /// bit 2 is true and bit 1 is false.
        /// </summary>
        private static bool GetBit(byte x, int bitnum)
        {
            if (bitnum < 0 || bitnum > 7)
            {
                throw new ArgumentOutOfRangeException("Invalid bit number");
            }
            return (x & 1 << bitnum) != 0;
        }

        /// <summary>
        /// Sets or clears one bit of the caller's byte through the ref parameter; for example,
        /// clearing bit 0 of 0x05 leaves 0x04.
        /// </summary>
        private static void SetBit(ref byte x, int bitnum, bool val)
        {
            if (bitnum < 0 || bitnum > 7)
            {
                throw new ArgumentOutOfRangeException("Invalid bit number");
            }
            if (val)
            {
                x |= (byte)(1 << bitnum);
                return;
            }
            x &= (byte)(~(byte)(1 << bitnum));
        }
    }
}
