/*
 * Numeric codes naming the Assembly, Modbus and Identity object classes.
 */
namespace SOLRELIO.EthernetIP
{

    public enum CIPClassCode
    {
        Assembly = 0x04,
        Modbus = 0x44,
        Identity = 0x01
    }

}
