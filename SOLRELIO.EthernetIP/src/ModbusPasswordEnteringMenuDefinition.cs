/*
 * Configuration definition that only selects, by class name, the command types used to read and
 * write this item. It adds no fields of its own.
 */
using SOLRELIO.Configuration;

using System.Xml.Serialization;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// EthernetIP Client Password Definition for enter password
    /// </summary>
    public class ModbusPasswordEnteringMenuDefinition : ModbusCommandDefinition
    {
        public ModbusPasswordEnteringMenuDefinition()
            : base()
        {
            ReadCommand = "PasswordRequiredEnterMenuReadCommand";
            WriteCommand = "PasswordRequiredEnterMenuWriteCommand";
        }
    }
}
