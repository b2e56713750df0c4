using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Definition for an item reached through an index: its DataItem element names the item whose
    /// WriteItem takes Index and whose ReadItem then holds the value.
    /// </summary>
    public class IndexCommandDefinition : ModbusCommandDefinition
    {
        [ConfigXMLFieldAttribute("index")]
        public int Index
        {
            get;
            set;
        }

        public IndexCommandDefinition()
        {
            ReadCommand = "IndexedReadCommand";
            WriteCommand = "IndexedWriteCommand";
        }
    }
}
