using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Defines how a state data item gets built from a set of modbus command parameters
    /// </summary>
    public class VariableReadStateCommandDefinition : BitStateCommandDefinition
    {
        public VariableReadStateCommandDefinition()
            : base()
        {
            // This name selects the read command for the item. No write command is set here.
            ReadCommand = "VariableReadStateCommand";
        }
    }
}
