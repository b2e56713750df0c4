/*
 * Identifies a Modbus TCP channel by IP address and port. IPADDRESS A with PORT 502 gives the key
 * modbus.serial.tcp-A-502, hashed once in the constructor. Two identities are equal only when both
 * are this type and their keys match, so the same host on another port is a separate channel.
 */
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    public class ModbusTCPChannelIdentity : ChannelIdentity
    {
        public ModbusTCPChannelIdentity(NamedProperties properties)
        {
            var ipAddress = properties.GetFailSafeString("IPADDRESS");
            var port = properties["PORT"];
            var modeName = "modbus.serial.tcp";
            _UniqueKey = modeName + "-" + ipAddress + "-" + port;
            _HashKey = _UniqueKey.GetHashCode();
        }

        public override int GetHashCode()
        {
            return _HashKey;
        }
        public override bool Equals(object obj)
        {
            ModbusTCPChannelIdentity identity = obj as ModbusTCPChannelIdentity;
            if (identity == null)
            {
                return false;
            }
            if (_UniqueKey == identity._UniqueKey)
            {
                return true;
            }
            return false;
        }
        public override string ToString()
        {
            return _UniqueKey;
        }
    }
}
