/*
 * Converts single HART command parameters between .NET values and their byte form, and finds them
 * by name. A HartParameter holds a name, byte length, data type string and value. Pack encodes
 * Value into a new Length-byte array and also stores it in Data, while Unpack decodes a received
 * byte array into Value. Both switch on the exact, case-sensitive type string and, on a
 * little-endian host, put multi-byte numbers most significant byte first. HartParameterCollection
 * is a list whose Find and Contains match names exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SOLRELIO.Configuration;
using SOLRELIO.Client;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Hart parameter with data
    /// </summary>
    public class HartParameter
    {
        /// <summary>
        /// Set only by the tag-based constructor; the other constructors leave it null.
        /// </summary>
        private HartParameterTag _Tag;
        private string _Name;
        private object _Value;
        private int _Length;
        private string _DataType;
        /// <summary>
        /// Holds the bytes last produced by Pack or given to the Data setter; null until then.
        /// </summary>
        private byte[] _Data;
                 
        /// <summary>
        /// parameter name
        /// </summary>
        public string Name { get { return _Name; } }
        /// <summary>
        /// parameter Value
        /// </summary>
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
        /// <summary>
        /// parameter Length
        /// </summary>
        public int Length { get { return _Length; } }
        /// <summary>
        /// parameter Data type
        /// </summary>
        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }
        /// <summary>
        /// parameter Data
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value; 
            }
        }
        /// <summary>
        /// constructor initilized with tag
        /// </summary>
        /// <param name="tag">parameter tag</param>
        public HartParameter(HartParameterTag tag)
        {
            // No null checks here, and Value stays null, so Pack encodes numeric and Bool types as
            // zero until Value is set.
            _Tag = tag;
            _Name = tag.Name;
            _Length = tag.Length;
            _DataType = tag.DataType;
        }
        
        /// <summary>
        /// constructor initialized with name, length and type
        /// </summary>
        /// <param name="name">name of the parameter</param>
        /// <param name="length">parameter length</param>
        /// <param name="hartDataType">parameter type</param>
        public HartParameter(string name, int length, string hartDataType) 
        {
            // Unlike the four-argument constructor, the data type is not checked here; a missing
            // or unknown type only shows up when Pack or Unpack run.
            SOLRELIO.Util.Guard.StringNotNullOrEmpty(name, "name");
            SOLRELIO.Util.Guard.ArgumentNotNull(length, "length");
            SOLRELIO.Util.Guard.StringNotNullOrEmpty(name, "name");
            _Name = name;
            _Length = length;
            _DataType = hartDataType;
        }
        /// <summary>
        /// constructor initialized with name, length, type and value
        /// </summary>
        /// <param name="name">name of the parameter</param>
        /// <param name="length">parameter length</param>
        /// <param name="hartDataType">parameter type</param>
        /// <param name="value">parameter value</param>
        public HartParameter(string name, int length, string hartDataType, object value)
        {
            // The value is stored as given, of any type, and converted only in Pack, so a value
            // that does not fit DataType is not detected here.
            SOLRELIO.Util.Guard.StringNotNullOrEmpty(name, "name");
            SOLRELIO.Util.Guard.StringNotNullOrEmpty(hartDataType, "hartDataType");
            SOLRELIO.Util.Guard.ArgumentNotNull(length, "length");
            _Name = name;
            _Length = length;
            _DataType = hartDataType;
            _Value = value;
        }
        /// <summary>
        /// encode parameter into its data format
        /// </summary>
        /// <returns>byte[] with parameter data</returns>
        public byte[] Pack() 
        {
            // The buffer is sized from Length, not from the type, so Length must match the type's
            // width: 4 for Float, Int32 and UInt32, 3 for Int24 and Date, 2 for Int16 and UInt16.
            // Otherwise the copy throws or takes only the leading bytes.
            byte[] buffer = new byte[_Length];
            try
            {
                // Matching is exact and case-sensitive, so "float" falls to the default case.
                switch (_DataType) 
                {
                    case "Bool"://boolean first byte
                        buffer[0]= Convert.ToBoolean(_Value) ? (byte)1 : (byte)0;
                        break;
                    case "Byte":
                        buffer[0] = Convert.ToByte(_Value);
                        break;
                    case "Float"://packed into 4 byte array
                        byte[] floatValue = BitConverter.GetBytes(Convert.ToSingle(_Value));
                        // BitConverter returns host byte order, little-endian on common machines,
                        // and reversing puts the most significant byte first: 1.0f becomes 3F 80
                        // 00 00.
                        Array.Reverse(floatValue);
                        Array.Copy(floatValue, 0, buffer, 0, _Length);                        
                        break;
                    case "Int24"://packed into 3 byte
                        // The Int32 is made big-endian and its top byte is dropped, so 0x00123456
                        // becomes 12 34 56 and -1 becomes FF FF FF.
                        byte[] buffer24 = BitConverter.GetBytes(Convert.ToInt32(_Value));
                        Array.Reverse(buffer24);
                        Array.Copy(buffer24, 1, buffer, 0, _Length);
                        break;
                    case "Int32":
                        byte[] buffer32 = BitConverter.GetBytes(Convert.ToInt32(_Value));
                        Array.Reverse(buffer32);
                        Array.Copy(buffer32, 0, buffer, 0, _Length);
                        break;
                    case "UInt32":
                        byte[] buffer32U=BitConverter.GetBytes(Convert.ToUInt32(_Value));
                        Array.Reverse(buffer32U);
                        Array.Copy(buffer32U, 0, buffer, 0, _Length);
                        break;

                    case "Int16"://packed as a two byte integer
                        byte[] buffer16 = BitConverter.GetBytes(Convert.ToInt16(_Value));
                        Array.Reverse(buffer16);
                        Array.Copy(buffer16, 0, buffer, 0, _Length);
                        break;
                    case "Packed":
                        string textoEmpaquetado = _Value != null ? _Value.ToString() : string.Empty;
                        textoEmpaquetado = textoEmpaquetado.ToUpper();         
                        // bitCount counts 6-bit characters: Length 6 gives 6 * 8 / 6 = 8. Each
                        // loop pass writes three bytes and subtracts 4, so Length 6 takes two
                        // passes, and text beyond that many characters is dropped.
                        int bitCount = _Length * 8 / 6;
     
                        // convert string into char array
                        byte[] literalArray = new byte[textoEmpaquetado.Length];
                        char[] literalChar = textoEmpaquetado.ToCharArray();

                        for (int k = 0; k < literalArray.Length;k++) 
                        {
                            literalArray[k] = k < textoEmpaquetado.Length ? (byte)literalChar[k] : (byte)32;
                        }
                        // pack in 6-bit increments
                        int m = 0, j = 0;
                        while (bitCount > 0) 
                        {
                            UInt32 nridOctetQuartet = 0;
                            // pack into 4-byte int
                            for (int l = 0; l < 4; l++) 
                            {
                                // Characters enter from the right six bits at a time, so after
                                // four steps the first one sits in bits 18 to 23. Only the low 6
                                // bits are kept: 'A' (0x41) becomes 1, and 0x20 (space) also pads
                                // past the end of the text.
                                nridOctetQuartet <<= 6;
                                if (m < textoEmpaquetado.Length)
                                {
                                    nridOctetQuartet |= (literalArray[m] & 0x3Fu);
                                }
                                else
                                {
                                    nridOctetQuartet |= (0x20);
                                }
                                m++;
                            }
                            // convert int into byte array
                            byte[] buff = BitConverter.GetBytes(nridOctetQuartet);
                            // copy accoring to bit size, high indexed byte first
                            for (int k = 2; k >= 0; k--) 
                            {
                                buffer[j] = buff[k];
                                j++;
                            }
                            // decrement counter by 4
                            bitCount -= 4;
                        }
                        break;
                    case "String"://string to ASCII
                        char[] buffString = Convert.ToString(_Value).ToCharArray();
                        // Each char keeps its low 8 bits and unused bytes stay 0; a string longer
                        // than Length throws inside the try after the first Length characters are
                        // copied.
                        buffer = new byte[_Length];
                        for (int i=0;i<buffString.Length;i++)
                            buffer[i] = (byte)buffString[i];
                        break;
                    case "Date":
                        DateTime dateTime = Convert.ToDateTime(_Value);
                        // set day
                        buffer[0] = Convert.ToByte(dateTime.Day);
                        // set month
                        buffer[1] = Convert.ToByte(dateTime.Month);
                        // set year
                        int year = Convert.ToInt32(dateTime.Year);
                        // The year is stored as an offset from 1900, so 2005 becomes 105; years
                        // outside 1900 to 2155 do not fit a byte and Convert.ToByte throws.
                        int packedYear = year - 1900;
                        buffer[2] = Convert.ToByte(packedYear);
                        break;

                    case "UInt16"://packed as a two byte  unsigned integer
                        byte[] buffer32Uint = BitConverter.GetBytes(Convert.ToUInt16(_Value));
                        Array.Reverse(buffer32Uint);
                        Array.Copy(buffer32Uint, 0, buffer, 0, _Length);
                        break;

                    default:
                        throw new NotImplementedException("Data Type not implemented");
                }
            }
            catch(Exception)
            {

            }
            // Any exception in the switch, including the default case's, is caught above, so a
            // zero-filled or partly filled buffer is still stored in Data and returned.
            _Data = buffer; 
            return(buffer);
        }
        /// <summary>
        /// decode parameter data from its data format
        /// </summary>
        /// <param name="dataBuffer">hart command packed data</param>
        public void Unpack(byte[] dataBuffer) 
        {
            // dataBuffer is expected to hold exactly this parameter's bytes from index 0.
            SOLRELIO.Util.Guard.CollectionNotNullOrEmpty(dataBuffer, "dataBuffer");
            switch (_DataType) 
            {
                case "Bool":
                    // Only a byte equal to 1 is true; 2 or 0xFF decode as false.
                    _Value = (dataBuffer[0] == 1 ? true : false);
                    break;
                case "Byte":
                    _Value = dataBuffer[0];
                    break;
                case "Float":
                    // The bytes are reversed into a new array, leaving dataBuffer unchanged: 3F 80
                    // 00 00 decodes to 1.0.
                    byte[] floatBuff = new byte[4];
                    floatBuff[0] = dataBuffer[3];
                    floatBuff[1] = dataBuffer[2];
                    floatBuff[2] = dataBuffer[1];
                    floatBuff[3] = dataBuffer[0];
                    _Value = BitConverter.ToSingle(floatBuff, 0);
                    break;
                case "Int16":
                    // Array.Reverse changes the caller's dataBuffer in place. Big-endian 01 00
                    // decodes to 256.
                    Array.Reverse(dataBuffer);
                    _Value = BitConverter.ToInt16(dataBuffer, 0);
                    break;
                case "Int24":
                    // Bytes are shifted in most significant first and the result stays unsigned,
                    // so FF FF FF decodes to 16777215, not -1.
                    UInt32 int24 = 0;
                    int i = 0;
                    // shift into 3-byte int
                    for (int k = 0; k < 3; k++) 
                    {
                        int24 <<= 8;
                        int24 |= dataBuffer[i];
                        i = i + 1;
                    }
                    _Value = int24;
                    break;
                case "UInt32":
                case "Int32":
                    // Int32 is read as an unsigned UInt32 and then kept signed, so FF FF FF FF
                    // gives -1.
                    UInt32 int32 = 0;
                    int z = 0;
                    // shift into 4-byte int
                    for (int k = 0; k < 4; k++)
                    {
                        int32 <<= 8;
                        int32 |= dataBuffer[z];
                        z = z + 1;
                    }
                    _Value = _DataType == "Int32" ? (object)unchecked((int)int32) : int32;
                    break;
                case "Packed":
                    byte[] dataBuffer2 = new byte[_Length];
                    // Every 3 bytes carry four 6-bit characters, so Length 6 gives 8 characters;
                    // dataBuffer needs at least Length bytes or Array.Copy throws.
                    int length = (_Length * 4 / 3);
                    char[] retChar = new char[length];
                    Array.Copy(dataBuffer, 0, dataBuffer2, 0, dataBuffer2.Length);
                    int k2 = 0;
                    // read 4-byte sets
                    for (int j = 0; j < dataBuffer2.Length; j = j + 3)
                    {
                        UInt32 nridOctetQuartet = 0;
                        // pack into int
                        int endIndex = j + 3;
                        for (int li = j; li < endIndex; li++) 
                        {
                            nridOctetQuartet <<= 8;
                            nridOctetQuartet |= (dataBuffer2[li]);
                        }
                        // pad int
                        nridOctetQuartet <<= 8;
                        // unpack packed ascii 6 bit ints
                        int bitIndex = 0;
                        while (bitIndex < 4)
                        {
                            // The 24 bits were shifted up by 8 above, so each step takes the next
                            // character from bits 26 to 31.
                            byte b = (byte)((nridOctetQuartet & 0xfc000000) >> 26);
                            // convert to ascii with or
                            b = (byte)((b & 0x20) == 0x20 ? b : b | 0x40);

                            // Codes with bit 0x20 set stay at 0x20 to 0x3F (space, digits,
                            // punctuation); the rest gain 0x40 and land at 0x40 to 0x5F, so 1
                            // becomes 'A'.
                            retChar[k2] = (char)b;
                            // shift left by 6
                            nridOctetQuartet <<= 6;
                            k2 = k2 + 1;
                            // increment bit counter
                            bitIndex++;
                        }
                    }
                    // TrimEnd(null) removes trailing whitespace, which drops the spaces Pack uses
                    // as padding.
                    _Value = new string(retChar).TrimEnd(null);
                    break;
                case "String":
                    char[] dataChar = new char[dataBuffer.Length];
                    int j2 = 0;
                    foreach (byte dataByte in dataBuffer)
                        dataChar[j2++] = (char)dataByte;
                    string value = new String(dataChar);
                    // Each byte becomes one char, and leading and trailing spaces and NULs are
                    // trimmed, so a zero-padded field decodes to its text.
                    _Value = value.Trim(new char[] { ' ', '\0' });
                    break;
                case "Date":
                    // The three bytes are day, month and year, each passed through the formatter;
                    // the DateTime constructor throws if the results do not form a valid date.
                    DeviceDateTimeFormatter formatter = new DeviceDateTimeFormatter();
                    int day = formatter.DayFormatter(dataBuffer[0]);
                    int month = formatter.MonthFormatter(dataBuffer[1]);
                    int year = formatter.YearFormatter(dataBuffer[2]);
                    _Value = new DateTime(year, month, day); 
                    break;
                case "UInt16":
                    Array.Reverse(dataBuffer);
                    _Value = BitConverter.ToUInt16(dataBuffer, 0);
                    break;
                default:
                    // Unlike in Pack, this exception reaches the caller.
                    throw new Exception("Case not found Invalid or uncompleted data type " + DataType.ToString());
            }
        }
    }
    /// <summary>
    /// heart parameters defined by parameter tags colection
    /// </summary>
    public class HartParameterCollection: List<HartParameter> 
    {
        /// <summary>
        /// find parameter among collection filtering by parameter nams
        /// </summary>
        /// <param name="itemName">parameter name</param>
        /// <returns>hart command parameter</returns>
        public HartParameter Find(string itemName) 
        {
            SOLRELIO.Util.Guard.StringNotNullOrEmpty(itemName, "itemName");
            HartParameter tag = null;
            // Returns the first parameter whose name matches exactly and case-sensitively, or null
            // if none does.
            tag = base.Find(delegate(HartParameter compareItem) { return (itemName == compareItem.Name); });
            return tag;
        }
        /// <summary>
        /// Analyzes if the specified object name is member of the collection
        /// </summary>
        /// <param name="itemName">The name of the object.</param>
        /// <returns>True if item is a member of the collection; false otherwise.</returns>
        public bool Contains(string itemName)
        {
            SOLRELIO.Util.Guard.StringNotNullOrEmpty(itemName, "itemName");
            bool Contains=false;
            // True exactly when Find returns a parameter; the name must pass the same non-empty
            // check.
            HartParameter tag = Find(itemName);
            if (tag!= null)
                Contains=true;
            return Contains;
        }
    }
}
