using System.ComponentModel;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Protocol a device DTM speaks. The description is the FDT protocol category the DTM registers
    /// under (the key name written at COM registration) and the protocol id of its connect requests.
    /// The parts spell HART twice; both names are one member.
    /// </summary>
    public enum Protocol
    {
        [Description("{036D1498-387B-11D4-86E1-00E0987270B9}")]
        HART,
        [Description("{036D1498-387B-11D4-86E1-00E0987270B9}")]
        Hart = HART,
        EtherNetIP
    }
}
