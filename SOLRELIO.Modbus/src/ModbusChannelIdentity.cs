/*
 * Identifies a serial Modbus channel by its port alone, so two identities with the same PORT are
 * equal and hash alike. The key is built once in the constructor; for example, PORT COM3 gives
 * modbus.serial.COM3. Equality compares only that key and needs both objects to be this type.
 */
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    public class ModbusChannelIdentity : ChannelIdentity
    {
        public ModbusChannelIdentity(NamedProperties properties)
        {
            var port = properties["PORT"];
            var modeName = "modbus.serial";
            _UniqueKey = modeName + "." + port;
            _HashKey = _UniqueKey.GetHashCode();
        }

        public override int GetHashCode()
        {
            return _HashKey;
        }
        public override bool Equals(object obj)
        {
            ModbusChannelIdentity identity = obj as ModbusChannelIdentity;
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
