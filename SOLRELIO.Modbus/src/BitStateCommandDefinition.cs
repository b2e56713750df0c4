/*
 * Configuration definition for bit-state Modbus items; it presets the read command name and loads
 * an optional default state from the defaultState XML field.
 */
using System;
using System.Xml.Serialization;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// BitStateCommand definition
    /// </summary>
    public class BitStateCommandDefinition : ModbusCommandDefinition
    {
        [ConfigXMLField("defaultState")]
        public String DefaultState { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BitStateCommandDefinition()
        {
            ReadCommand = "BitStateItemReadCommand";
            DefaultState = string.Empty;
        }
    }
}
