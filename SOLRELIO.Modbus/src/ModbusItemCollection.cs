/*
 * A List of ModbusItem objects under a type name of its own.
 */
using System.Collections.Generic;

namespace SOLRELIO.Modbus
{
    public class ModbusItemCollection : List<ModbusItem>
    {
    }
}
