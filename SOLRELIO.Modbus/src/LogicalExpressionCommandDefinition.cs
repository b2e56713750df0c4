/*
 * Definition for items computed from a logical expression; only the read command is renamed, so
 * the base default write command name remains.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class LogicalExpressionCommandDefinition : ModbusCommandDefinition
    {
        public LogicalExpressionCommandDefinition()
        {
            ReadCommand = "LogicalExpressionReadCommand";

        }
    }
}
