/*
 * A List of ModbusItemResult objects under a type name of its own.
 */
using System.Collections.Generic;

namespace SOLRELIO.Modbus
{
    public class ModbusItemResultCollection : List<ModbusItemResult>
    {
    }
}
