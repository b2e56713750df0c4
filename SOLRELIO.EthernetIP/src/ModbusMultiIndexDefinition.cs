/*
 * Configuration definition for a row-and-column indexed item; the constructor picks the read and
 * write command classes by name.
 */
using System.Xml.Serialization;
using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    internal class ModbusMultiIndexDefinition : ModbusCommandDefinition
    {
        /// <summary>
        /// Filled from the "row" and "column" configuration fields.
        /// </summary>
        [ConfigXMLField("row")]
        public int Row { get; set; }

        [ConfigXMLField("column")]
        public int Column { get; set; }

        public ModbusMultiIndexDefinition() : base()
        {
            ReadCommand = "ModbusMultiIndexedReadCommand";
            WriteCommand = "ModbusMultiIndexedWriteCommand";
        }
    }
}
