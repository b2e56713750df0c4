using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Defines how a data item gets built from a set of modbus command parameters
    /// </summary>
    public class BitCompositeIntegerCommandDefinition : CompositeIntegerCommandDefinition
    {
        /// <summary>
        /// Only the command names change here. The rest of the definition comes from the composite
        /// integer base.
        /// </summary>
        public BitCompositeIntegerCommandDefinition()
            : base()
        {
            ReadCommand = "BitCompositeIntegerReadCommand";
            
            WriteCommand = "BitCompositeIntegerWriteCommand";
        }
    }
}
