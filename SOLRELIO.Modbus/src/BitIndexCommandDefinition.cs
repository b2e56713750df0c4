/*
 * Definition for an item that addresses a single bit position, read from the bitPosition attribute
 * and routed by name to the bitwise index read and write commands.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class BitIndexCommandDefinition : ModbusCommandDefinition
    {
        [ConfigXMLFieldAttribute("bitPosition")]
        public int BitPosition
        {
            get;
            set;
        }

        public BitIndexCommandDefinition()
        {
            ReadCommand = "BitwiseIndexReadCommand";
            WriteCommand = "BitwiseIndexWriteCommand";
        }
    }
}
