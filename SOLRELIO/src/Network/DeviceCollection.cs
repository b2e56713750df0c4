/*
 * Devices keyed by DeviceID; adding a device with an existing DeviceID throws ArgumentException.
 */
using System.Collections.ObjectModel;

namespace SOLRELIO.Network
{
    public class DeviceCollection
         : KeyedCollection<string, IDevice>
    {
        protected override string GetKeyForItem(IDevice device)
        {
            return device.DeviceID;
        }
    }
}
