using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Reads the identity of the device at one slave address through a finder data source: every
    /// variable of its configuration's variableSection, kept in the identity under the variable's
    /// name (e.g. DEVICE_TYPE_CODE, VENDOR, VERSION). The device model is the registry's device
    /// information entry for the DEVICE_TYPE_CODE read, when there is one.
    /// </summary>
    internal static class ModbusIdentityReader
    {
        /// <summary>
        /// The identity of the device that answered all identity reads, or null. Each address gets
        /// one try, so a silent address costs one response timeout.
        /// </summary>
        public static ModbusDeviceIdentity Read(IModbusDataSource source, NamedProperties connectionProperties, DeviceRegistry registry, int address)
        {
            source.Address = address;
            var itemsToRead = new ItemCollection();
            foreach (IConfigurationElement variable in source.ModbusConfiguration.GetSection("variableSection").Children)
                itemsToRead.Add(new Item(variable.Name));

            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;
            StatusCode status = source.Read(new OperationContext { NumberOfRetry = 0 }, itemsToRead, out values, out diagnosticInfos);
            if (!StatusCode.IsGood(status) || values.Count != itemsToRead.Count)
                return null;

            var identity = new ModbusDeviceIdentity(connectionProperties);
            identity.Address = address;
            foreach (ItemValueResult value in values)
                identity[value.Name] = Convert.ToString(value.Value);
            DeviceInformationDefinition information = registry.GetDeviceInformation(identity.GetFailSafeString("DEVICE_TYPE_CODE"));
            if (information != null)
                identity.DeviceModel = information.Name;
            return identity;
        }
    }
}
