/*
 * Orders Modbus items by register address.
 */
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class ModbusAddressCompare : IComparer<ModbusItem>
    {
        public int Compare(ModbusItem x, ModbusItem y)
        {
            // Adds half of Length to x's address, so address 100 with length 4 gives 102. The
            // result is -1 when y starts at or after 102 and 1 otherwise; it never returns 0.
            int xOffset = x.Tag.Address + (x.Tag.Length / 2);

            if (xOffset == y.Tag.Address) return -1;
            if (xOffset < y.Tag.Address) return -1;

            return 1;
        }
    }
}
