/*
 * A List of ModbusItemValue objects under a type name of its own.
 */
using System.Collections.Generic;

namespace SOLRELIO.Modbus
{
    public class ModbusItemValueCollection : List<ModbusItemValue>
    {
    }
}
