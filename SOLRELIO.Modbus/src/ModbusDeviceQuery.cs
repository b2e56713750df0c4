/*
 * Keys a Modbus device by port and an optional slave address. PORT COM1 with ADDRESS 5 gives
 * MODBUS.COM1.5; without ADDRESS the key is MODBUS.COM1. with a trailing dot.
 */
using System;
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    public class ModbusDeviceQuery : ChannelIdentity
    {
        public ModbusDeviceQuery(NamedProperties properties)
        {
            var port = properties["PORT"];
            var modeName = "MODBUS";
            var address = string.Empty;
            if (properties.ContainsKey("ADDRESS"))
                address = Convert.ToString(properties["ADDRESS"]);
            var addrString = address.ToString();
            _UniqueKey = modeName + "." + port + "." + addrString;
            // Both the hash and ToString read the key through base.UniqueKey, and the hash is
            // computed once here.
            _HashKey = base.UniqueKey.GetHashCode();
        }

        public override int GetHashCode()
        {
            return _HashKey;
        }

        public override string ToString()
        {
            return base.UniqueKey;
        }
    }
}
