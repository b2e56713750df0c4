/*
 * Reuses the composite integer definition's bit items and mask, but routes reads and writes by
 * name to the composite string commands.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class CompositeStringCommandDefinition : CompositeIntegerCommandDefinition
    {
        public CompositeStringCommandDefinition()
        {
            ReadCommand = "CompositeStringReadCommand";

            WriteCommand = "CompositeStringWriteCommand";
        }        
    }
}
