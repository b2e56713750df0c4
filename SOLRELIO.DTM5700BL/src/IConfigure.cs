namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Receives only a success flag; callers get no error detail.
    /// </summary>
    public delegate void ResultCallback(bool response);

    /// <summary>
    /// Each value except FK_NONE is one bit, so several features can be ORed into one mask. FK_NONE
    /// (0) is the empty mask, meaning no features.
    /// </summary>
    public enum FeatureKey
    {
        /// <summary>
        /// None
        /// </summary>
        FK_NONE = 0x00, 
        /// <summary>
        /// Enables Custody Transfer for main point and Secondary point 1.
        /// </summary>
        FK_CUSTODY_TRANSFER = 0x01,
        /// <summary>
        /// Enables API references for both primary and secondary points. Also
        /// enables API 2540 Crude Tables used to ensure compliance for
        /// soybean &amp; biodiesel chemical blends.
        /// </summary>
        FK_API = 0x08,
        /// <summary>
        /// Enables Enhanced Density Function.
        /// </summary>
        FK_ENHANCED_DENSITY = 0x10,
        /// <summary>
        /// Enables Batcher functionality.
        /// </summary>
        FK_BATCHER = 0x20,
        /// <summary>
        /// Enables SIL mode.
        /// </summary>
        FK_SIL = 0x40,
        /// <summary>
        /// Enables TBR.
        /// </summary>
        FK_TBR = 0x100,
        /// <summary>
        /// Enables Meter Verification (mVerif) Library.
        /// </summary>
        FK_METER_VERIFY = 0x800,
        /// <summary>
        /// Enables Fuel Consumption measurement pair
        /// </summary>
        FK_FUEL_CONSUMPTION = 0x8000,
        /// <summary>
        /// enble to automatic proving with the secondary reference
        /// </summary>
        FK_APM_SINGLE_Liquid = 0x0100,
        /// <summary>
        /// enble to automatic proving with the PVR and NOC completeness check
        /// </summary>
        FK_APM_PVR_NOC = 0x0400,
        /// <summary>
        /// enble to automatic proving with the TMR, 3 or 6PMS and proving rout
        /// </summary>
        FK_APM_TMR_Gas = 0x1000
    }

    /// <summary>
    /// Channel bits start at 0x10000, above the highest feature bit, FK_FUEL_CONSUMPTION (0x8000).
    /// This lets channels and features share one mask without overlapping. For example, FK_ChannelA
    /// | FK_API gives 0x10008.
    /// </summary>
    public enum ChannelKey
    {
        /// <summary>
        /// Main Channel
        /// </summary>
        FK_ChannelA = 0x10000,
        /// <summary>
        /// Secondary Channel
        /// </summary>
        FK_ChannelB = 0x20000,
        /// <summary>
        /// TotalFlow Only Loop
        /// </summary>
        FK_ChannelC = 0x40000,
        /// <summary>
        /// TotalFlow Only Loop
        /// </summary>
        FK_ChannelD = 0x80000,
        /// <summary>
        /// TotalFlow Only Loop
        /// </summary>
        FK_ChannelE = 0x100000
    }
}
