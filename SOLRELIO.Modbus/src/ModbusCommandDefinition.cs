/*
 * Configuration element for one Modbus data item, filled from XML attributes. The location
 * attribute sets both LocationType and Access. The dataType attribute also serves as the default
 * name for both converters. The constructor sets default command names and scaling factor, and
 * subclasses overwrite the command names in their own constructors, which run afterward.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class ModbusCommandDefinition : ElementDefinition
    {
        [ConfigXMLFieldAttribute("length")]              
        public int Length
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("address")]
        public int Address
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("readCommand")]
        public string ReadCommand
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("writeCommand")]
        public string WriteCommand
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("deviceToHostConverter")]
        public string DeviceToHostConverter
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("hostToDeviceConverter")]
        public string HostToDeviceConverter
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("location")]
        public string StringLocation
        {
            // The property is write-only. An unrecognized location string leaves LocationType and
            // Access unchanged.
            set 
            {
                switch (value)
                {
                    case "HoldingRegister":
                        LocationType = LocationType.HoldingRegister;
                        // Holding registers and coils are writable in Modbus, while input
                        // registers and input bits are read-only, which is what the Access values
                        // mirror.
                        Access       = "ReadWrite";
                        break;

                    case "InputRegister":
                        LocationType = LocationType.InputRegister;
                        Access       = "Read";
                        break;

                    case "InputBit":
                        LocationType = LocationType.InputBit;
                        Access       = "Read";
                        break;

                    case "Coil":
                        LocationType = LocationType.Coil;
                        Access       = "ReadWrite";
                        break;
                }
            }
        }

        [ConfigXMLFieldAttribute("dataType")]
        public override string DataType
        {
            get { return base.DataType; }
            set 
            {
                base.DataType = value;

                // A converter is filled in only if still null. In either order of attribute
                // application, an explicit converter attribute wins: set earlier it is kept, set
                // later it overwrites.
                if (DeviceToHostConverter == null)
                    DeviceToHostConverter = value;

                if (HostToDeviceConverter == null)
                    HostToDeviceConverter = value;
            }
        }

        [ConfigXMLFieldAttribute("minimum")]
        public int Minimum
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("maximum")]
        public int Maximum
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("scalingFactor")]
        public string ScalingFactor
        {
            get;
            set;
        }

        public LocationType LocationType
        {
            get;
            set;
        }

        [ConfigXMLFieldAttribute("parameterType")]
        public string ParameterType
        {
            get;
            set;
        }

        public ModbusCommandDefinition()
        {
            ReadCommand = "ReadCommand";
            WriteCommand = "WriteCommand";
            // Stored as a string; this default stands unless a scalingFactor attribute overwrites
            // it.
            ScalingFactor = "100";
        }
    }
}
