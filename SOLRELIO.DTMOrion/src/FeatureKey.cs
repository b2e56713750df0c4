using System;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Enum containing Feature Keys
    /// </summary>
    public enum FeatureKey : int
    {
        /// <summary>
        /// None
        /// </summary>
        FK_NONE             = 0x00000000,

        /// <summary>
        /// Custody transfer FlowCommand.
        /// </summary>
        FK_CUSTODY_TRANSFER = 0x00000001,

        /// <summary>
        /// API FlowCommand.
        /// </summary>
        FK_API              = 0x00000008,


        /// <summary>
        /// Enhanced Density FlowCommand.
        /// </summary>
        FK_ENHANCED_DENSITY = 0x00000010,
    }
}
