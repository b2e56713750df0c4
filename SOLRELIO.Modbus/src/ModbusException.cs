/*
 * Modbus-specific configuration exception that turns an integer error code into a StatusCode for
 * the base exception.
 */
using System;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    [Serializable()]
    public class ModbusException : ConfigurationException
    {
        public ModbusException(int errorCode)
            : base((StatusCode)errorCode)
        {
        }
    }
}
