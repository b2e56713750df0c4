using System.Collections.Generic;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Read results in request order; a result is also found by the name of its item's definition.
    /// </summary>
    public class ModbusItemValueResultCollection : List<ModbusItemValueResult>
    {
        /// <summary>
        /// Index of the first result whose definition has this name, or -1.
        /// </summary>
        public int IndexOf(string name)
        {
            return FindIndex(result => result.Tag != null && result.Tag.Name == name);
        }
    }
}
