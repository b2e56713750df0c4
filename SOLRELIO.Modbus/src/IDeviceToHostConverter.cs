/*
 * Decodes device bytes read from a stream into the Value of a result passed by reference.
 */
using System.IO;
using SOLRELIO.Util;
namespace SOLRELIO.Modbus
{
    public interface IDeviceToHostConverter
    {
        void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem);
        void Initialize();
        ILogger Logger { get; set; }                                                           
    }
}
