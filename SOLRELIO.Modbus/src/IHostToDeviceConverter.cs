/*
 * Encodes an item's value as device bytes written into a stream passed by reference.
 */
using System.IO;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public interface IHostToDeviceConverter
    {
        void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream);
        void Initialize();
        ILogger Logger {get;set;}
    }
}
