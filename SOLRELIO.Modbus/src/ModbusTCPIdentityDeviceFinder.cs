using System;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// The Modbus TCP finder named in the device registry: polls each address (unit id) of
    /// ADDRESS_SET at IPADDRESS:PORT, reads the identity registers its configuration names and
    /// lists every device that answered.
    /// </summary>
    public class ModbusTCPIdentityDeviceFinder : ModbusTCPDeviceFinder
    {
        public ModbusTCPIdentityDeviceFinder(IDPIApplication application, ILogger logger)
            : base(application, logger)
        {
        }

        protected override void PollDevice()
        {
            foreach (int address in _DeviceAddressList)
            {
                if (IsStop)
                    break;
                _CurrentPollDevice = address.ToString();
                ModbusDeviceIdentity identity = ModbusIdentityReader.Read(_Source, ConnectionProperties, SOLRELIOApplication.DeviceRegistry, address);
                if (identity != null)
                    AddDeviceList(identity);
                TimeRemaining = Math.Max(TimeRemaining - _SingleDevicePollTimeOut, 0);
            }
        }
    }
}
