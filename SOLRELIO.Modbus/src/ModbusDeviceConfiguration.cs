/*
 * Loads one device's XML configuration through the base Configuration class and answers lookups
 * against it. Command definitions in the variable section can be found by name, or by address and
 * location type. Task definitions are found by name in the task section. The name lookup for
 * commands throws when nothing matches, while the address lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Represents a single device configuration section
    /// </summary>
    public class ModbusDeviceConfiguration : Configuration.Configuration, IModbusDeviceConfiguration
    {
        /// <summary>
        /// Full path of config xml file
        /// </summary>
        public string ConfigurationPath { get; set; }
        private static readonly string _DataItemSection = "variableSection";
        /// <summary>
        /// Location types fall into a bit group and a register group. An address match counts only
        /// when the stored type and the requested type are in the same group.
        /// </summary>
        readonly List<LocationType> CoilTypes = new List<LocationType>(new[] { LocationType.Coil, LocationType.InputBit });
        readonly List<LocationType> RegisterTypes = new List<LocationType>(new[] { LocationType.HoldingRegister, LocationType.InputRegister });

        /// <summary>
        /// Constructor
        /// </summary>
        public ModbusDeviceConfiguration(ITypeLoader typeLoader, ILogger logger) : base(typeLoader, logger)
        {
            _Log = logger;
        }


        public ModbusDeviceConfiguration(string configurationPath, ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
            ConfigurationPath = configurationPath;
        }

        /// <summary>
        /// Initializes the configuration
        /// </summary>
        public override void Initialize()
        {
        }

        /// <summary>
        /// Reads the device configuration.
        /// </summary>
        public override bool Load(string configurationPath)
        {
            // The path is stored before base.Load, so ConfigurationPath names the last file
            // requested whatever Load returns.
            ConfigurationPath = configurationPath;
            return base.Load(ConfigurationPath);
        }

        /// <summary>
        /// Returns the end item definition defined in configuration with given dataItemName
        /// </summary>
        public ModbusCommandDefinition GetDataItemDefinition(string name)
        {
            var variableSection = GetSection(_DataItemSection);
            ModbusCommandDefinition dataItem = null;
            try
            {
                // A missing section or a failed lookup leaves dataItem null. Exceptions are logged
                // and then end in the same not-found exception below, so callers see one failure
                // type.
                if (variableSection != null)
                    dataItem = variableSection.GetElement(name) as ModbusCommandDefinition;
            }
            catch (Exception exception)
            {
                _Log.Exception("ModbusDeviceConfiguration :: GetDataItemDefinition :Failed to get DataItemSection Element", exception);
            }
            if (dataItem == null)
                throw new ConfigurationException(5108, "Item defenition not found for " + name);
            return dataItem;
        }



        /// <summary>
        /// Returns the end item definition defined in configuration with given address and locationType
        /// </summary>
        public ModbusCommandDefinition GetDataItemDefinition(int address, string locationType)
        {
            // The text must name a LocationType member the way Enum.Parse accepts it, which is
            // case-sensitive here. Otherwise Enum.Parse throws before the search starts.
            return GetDataItemDefinition(address, (LocationType)Enum.Parse(typeof(LocationType), locationType));
        }

        /// <summary>
        /// Returns the end item definition defined in configuration with given address and locationType
        /// </summary>
        public ModbusCommandDefinition GetDataItemDefinition(int address, LocationType locationType)
        {
            var variableSection = GetSection(_DataItemSection);
            try
            {

                var children = variableSection.Children;
                // Each child is cast to ModbusCommandDefinition, and the first with a matching
                // address and type group wins. For example, a request for address 100 as
                // InputRegister returns a HoldingRegister definition at 100, but never a Coil at
                // 100. A child of another type throws a cast error, which is caught, and the
                // method then returns null.
                foreach (ModbusCommandDefinition child in children)
                {
                    if (child.Address == address)
                    {
                        if ((CoilTypes.Contains(child.LocationType) && CoilTypes.Contains(locationType)) || (RegisterTypes.Contains(child.LocationType) && RegisterTypes.Contains(locationType)))
                        {
                            return child;
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                _Log.Exception("ModbusDeviceConfiguration :: GetDataItemDefinition :Failed to get dataItem", exception);

            }
            // Reached when nothing matches or a lookup failed, so callers must handle null here,
            // unlike the name overload.
            return null;
        }

        public TaskDefinition GetTaskDefinition(string taskName)
        {
            var taskSection = GetSection("taskSection");
            if (taskSection == null)
            {
                _Log.Error("ModbusDeviceConfiguration :: GetTaskDefinition :Could not find taskSection in configuration");
                return null;
            }
            // The as cast gives null instead of throwing when the element found is not a
            // TaskDefinition.
            return taskSection.GetElement(taskName) as TaskDefinition;
        }
    }
}
