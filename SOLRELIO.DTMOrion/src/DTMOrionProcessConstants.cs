namespace SOLRELIO.Diagnostics
{
    /// <summary>
    /// Codes of the Orion process settings the screens switch on: the values of the device's enumerated
    /// items as the FDA configuration's enumerations define them.
    /// </summary>
    public static class DTMOrionProcessConstants
    {
        /// <summary>
        /// Fault action of a mA output (PrimaryOutputFaultCode, SecondaryOutputFaultCode): held at the
        /// HART value or disabled, the fault setting does not apply; tracking or keeping the last measured
        /// value, it does.
        /// </summary>
        public enum OutputFaultOption
        {
            OutputFaultAction_HART_HELD = 0,
            OutputFaultAction_DISABLED = 1,
            OutputFaultAction_TrackingEnabled = 2,
            OutputFaultAction_MAINTAINLASTMEASURED_OUTPUT = 3
        }

        /// <summary>
        /// Enhanced density mode (EnhancedDensityMode): the curves of the first four options have a fixed
        /// water reference; their alternative forms take the water reference temperature and density
        /// from the user.
        /// </summary>
        public enum EnhancedDensityOption
        {
            NSG_LCars = 0,
            NSG_BS_N = 1,
            NSG_N = 2,
            Std_NSG = 3,
            NSG_LCars_Alt = 4,
            NSG_BS_NAlt = 5,
            NSG_NAlt = 6,
            Std_NSGAlt = 7
        }
    }
}
