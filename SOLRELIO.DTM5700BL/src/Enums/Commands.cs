namespace SOLRELIO.DTM5700DTM.Enums
{
    /// <summary>
    /// Names of the 5700 device items that the screens read and write, grouped by function, with the values their
    /// enumerated items take. Each name is the item name of the client configuration.
    /// </summary>
    public static class Commands
    {
        public static class SensorTypeProps
        {
            public const string SensorTypeCode = "SensorTypeCode";

            /// <summary>Values of SensorTypeCode: 0 curved tube, 1 straight tube (T-series, with case temperature).</summary>
            public enum SensorType
            {
                Density = 0,
                Coriolis = 1
            }
        }

        public static class FuelConsumptionProps
        {
            public const string EnableFuelConsumptionType = "EnableFuelConsumptionType";

            public enum FuelConsumption
            {
                Enable = 1
            }
        }

        public static class FrequencyOutputProps
        {
            public const string FrequencyOutputScalingMethod = "FrequencyOutputScalingMethod";
            public const string FrequencyOutputMode = "FrequencyOutputMode";

            /// <summary>Values of FrequencyOutputScalingMethod: frequency = flow, pulses per unit, units per pulse.</summary>
            public enum FrequencyOutputScalingMethodEnum
            {
                Method0 = 0,
                Method1 = 1,
                None = 2
            }

            public enum FrequencyOutputModeEnum
            {
                Disabled = 0
            }
        }

        public static class FrequencyInputProps
        {
            public const string FrequencyInputScalingMethod = "FrequencyInputScalingMethod";
            public const string FrequencyInputFactor = "FrequencyInputFactor";
            public const string FrequencyInputFlowrate = "FrequencyInputFlowrate";
            public const string FrequencyInputPulsesPerUnit = "FrequencyInputPulsesPerUnit";
            public const string FrequencyInputUnitsPerPulse = "FrequencyInputUnitsPerPulse";

            /// <summary>Values of FrequencyInputScalingMethod: frequency = flow, pulses per unit, units per pulse.</summary>
            public enum FrequencyInputScalingMethodEnum
            {
                FreqInputMethodF = 0,
                FreqInputMethodF1 = 1,
                FreqInputMethodF2 = 2
            }
        }

        public static class MilliampInputOutputProps
        {
            public const string MilliampInputSource = "MilliampInputSource";

            /// <summary>Values of MilliampInputSource: 251 is no source assigned.</summary>
            public enum MilliampInputSourceEnum
            {
                None = 251
            }
        }

        public static class CommunicationProps
        {
            public const string ModbusStartingAddress = "ModbusStartingAddress";
            public const string ModbusHartDataType = "ModbusHartDataType";
            public const string ModbusOverHartStartingAddress = "ModbusOverHartStartingAddress";
            public const string ModbusOverHartDataType = "ModbusOverHartDataType";
            public const string ModbusDataValue = "ModbusDataValue";
        }
    }
}
