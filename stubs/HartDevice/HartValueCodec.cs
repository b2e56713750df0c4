// Stands in for a HART field device's encoding of its variables on the wire (big-endian integers,
// IEEE 754 floats most significant byte first, packed 6-bit ASCII, Latin-1 strings, day/month/
// year-1900 dates), used to set and look at the device's store in plain values.
using System;
using System.Globalization;
using System.Text;

namespace StandIns.Hart
{
    public static class HartValueCodec
    {
        public static byte[] Encode(object value, string dataType, int length)
        {
            var bytes = new byte[length];
            switch (dataType)
            {
                case "Bool":
                    bytes[0] = Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? (byte)1 : (byte)0;
                    break;
                case "Float":
                    PutBigEndian(BitConverter.GetBytes(Convert.ToSingle(value, CultureInfo.InvariantCulture)), bytes);
                    break;
                case "Packed":
                    EncodePacked(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty, bytes);
                    break;
                case "String":
                    byte[] text = Encoding.GetEncoding("ISO-8859-1").GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
                    Array.Copy(text, bytes, Math.Min(text.Length, length));
                    break;
                case "Date":
                    DateTime date = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    bytes[0] = (byte)date.Day;
                    bytes[1] = (byte)date.Month;
                    bytes[2] = (byte)(date.Year - 1900);
                    break;
                default:
                    // Byte, Int16, UInt16, Int24, Int32, UInt32: the low 'length' bytes, most significant first.
                    long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    for (int i = length - 1; i >= 0; i--)
                    {
                        bytes[i] = (byte)number;
                        number >>= 8;
                    }
                    break;
            }
            return bytes;
        }

        public static object Decode(byte[] bytes, string dataType)
        {
            switch (dataType)
            {
                case "Bool":
                    return bytes[0] == 1;
                case "Float":
                    var little = (byte[])bytes.Clone();
                    if (BitConverter.IsLittleEndian) Array.Reverse(little);
                    return BitConverter.ToSingle(little, 0);
                case "Packed":
                    return DecodePacked(bytes);
                case "String":
                    return Encoding.GetEncoding("ISO-8859-1").GetString(bytes).TrimEnd('\0', ' ');
                case "Date":
                    return new DateTime(bytes[2] + 1900, bytes[1], bytes[0]);
                default:
                    long number = 0;
                    foreach (byte b in bytes) number = (number << 8) | b;
                    if (dataType == "Int16") return (long)(short)number;
                    if (dataType == "Int32") return (long)(int)number;
                    return number;
            }
        }

        private static void PutBigEndian(byte[] hostOrder, byte[] target)
        {
            if (BitConverter.IsLittleEndian) Array.Reverse(hostOrder);
            Array.Copy(hostOrder, target, Math.Min(hostOrder.Length, target.Length));
        }

        // Four 6-bit characters (ASCII 0x20..0x5F, low 6 bits kept) go into three bytes; space pads.
        private static void EncodePacked(string text, byte[] target)
        {
            text = text.ToUpperInvariant();
            int chars = target.Length * 4 / 3;
            for (int i = 0; i < chars; i++)
            {
                int code = (i < text.Length ? text[i] : ' ') & 0x3F;
                int bit = i * 6;
                for (int b = 5; b >= 0; b--, bit++)
                {
                    if ((code & (1 << b)) != 0) target[bit / 8] |= (byte)(0x80 >> (bit % 8));
                }
            }
        }

        private static string DecodePacked(byte[] bytes)
        {
            var text = new StringBuilder();
            int chars = bytes.Length * 4 / 3;
            for (int i = 0; i < chars; i++)
            {
                int code = 0;
                for (int b = 0, bit = i * 6; b < 6; b++, bit++)
                {
                    code = (code << 1) | ((bytes[bit / 8] >> (7 - bit % 8)) & 1);
                }
                text.Append((char)(code < 0x20 ? code | 0x40 : code));
            }
            return text.ToString().TrimEnd(' ');
        }
    }
}
