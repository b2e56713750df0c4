/*
 * Describes one configured Modbus-style parameter, filled from configuration attributes through
 * its ConfigXMLField properties. Setting location fixes the location type, access and service
 * codes together, and setting dataType supplies a default for both converters. The constructor
 * presets the generic request fields and command names, which subclasses may replace.
 */
using SOLRELIO.Configuration;
using System;

namespace SOLRELIO.EthernetIP
{
    [Serializable()]
    public class ModbusCommandDefinition : EthernetIPCommandDefinition
    {
        /// <summary>
        /// Set either directly through WriteServiceCode or by the HoldingRegister and Coil cases of
        /// StringLocation; whichever setter runs last wins.
        /// </summary>
        protected int _writeServiceCode;

        [ConfigXMLField("writeServiceCode")]
        public int WriteServiceCode
        {
            get { return _writeServiceCode; }
            set { _writeServiceCode = value; }
        }

        /// <summary>
        /// Shares the base class's _serviceCode, which StringLocation also sets, so the last of the
        /// two setters to run decides the read service code.
        /// </summary>
        [ConfigXMLField("readServiceCode")]
        public int ReadServiceCode
        {
            get { return _serviceCode; }
            set { _serviceCode = value; }
        }
        
        [ConfigXMLField("length")]
        public int Length
        {
            get;
            set;
        }
        
        [ConfigXMLField("address")]
        public int Address
        {
            get;
            set;
        }
        
        [ConfigXMLField("readCommand")]
        public string ReadCommand
        {
            get;
            set;
        }
        
        [ConfigXMLField("writeCommand")]
        public string WriteCommand
        {
            get;
            set;
        }

        [ConfigXMLField("deviceToHostConverter")]
        public string DeviceToHostConverter
        {
            get;
            set;
        }

        [ConfigXMLField("hostToDeviceConverter")]
        public string HostToDeviceConverter
        {
            get;
            set;
        }

        /// <summary>
        /// Write-only mapping from the configuration text to LocationType, Access and service
        /// codes. InputRegister and InputBit set no write service code, so _writeServiceCode keeps
        /// its earlier value. Unrecognized text changes nothing and LocationType stays at its
        /// default.
        /// </summary>
        [ConfigXMLField("location")]
        public string StringLocation
        {
            set
            {
                switch (value)
                {
                    case "HoldingRegister":
                        LocationType = LocationType.HoldingRegister;
                        Access = "ReadWrite";
                        _serviceCode = (int)ModbusServiceCode.ReadHoldingRegisters;
                        _writeServiceCode = (int)ModbusServiceCode.WriteHoldingRegisters;
                        break;
                    case "InputRegister":
                        LocationType = LocationType.InputRegister;
                        Access = "Read";
                        _serviceCode = (int)ModbusServiceCode.ReadInputRegisters;
                        break;
                    case "InputBit":
                        LocationType = LocationType.InputBit;
                        Access = "Read";
                        _serviceCode = (int)ModbusServiceCode.ReadDiscreteInputs;
                        break;
                    case "Coil":
                        LocationType = LocationType.Coil;
                        Access = "ReadWrite";
                        _serviceCode = (int)ModbusServiceCode.ReadCoils;
                        _writeServiceCode = (int)ModbusServiceCode.WriteCoils;
                        break;
                }
            }
        }

        public LocationType LocationType
        {
            get;
            set;
        }

        [ConfigXMLField("dataType")]
        public override string DataType
        {
            get { return base.DataType; }
            set
            {
                // A converter that is already set, for example by a converter attribute applied
                // earlier, is kept; otherwise it defaults to the data type name.
                base.DataType = value;

                if (DeviceToHostConverter == null)
                    DeviceToHostConverter = value;

                if (HostToDeviceConverter == null)
                    HostToDeviceConverter = value;
            }
        }

        [ConfigXMLField("minimum")]
        public int Minimum
        {
            get;
            set;
        }
        
        [ConfigXMLField("maximum")]
        public int Maximum
        {
            get;
            set;
        }

        [ConfigXMLField("parameterType")]
        public string ParameterType
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults before configuration is applied: service code GetAttributeSingle, class 68,
        /// instance 1, attribute -1 and the generic command names. A later location attribute
        /// replaces the service code.
        /// </summary>
        public ModbusCommandDefinition()
        {
            _serviceCode = (int)ModbusServiceCode.GetAttributeSingle;
            _classId = 68;
            _instanceId = 1;
            _attributeId = -1;
            ReadCommand = "ModbusReadCommand";
            WriteCommand = "ModbusWriteCommand";
        }
    }
}
