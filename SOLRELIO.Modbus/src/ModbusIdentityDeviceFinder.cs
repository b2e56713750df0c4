using System;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// The Modbus serial finder named in the device registry: polls each slave address of
    /// ADDRESS_SET on the port, reads the identity registers its configuration names and lists
    /// every device that answered.
    /// </summary>
    public class ModbusIdentityDeviceFinder : ModbusDeviceFinder
    {
        public ModbusIdentityDeviceFinder(IDPIApplication dpiApplication, ILogger logger)
            : base(dpiApplication, logger)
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
