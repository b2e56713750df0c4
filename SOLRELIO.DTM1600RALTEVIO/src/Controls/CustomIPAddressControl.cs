using System.Windows.Controls;

namespace SOLRELIO.DTM1600RALTEVIO.Controls
{
    /// <summary>
    /// The entry field of an IP address in IPTextNewBox: the dotted address is its Text, and IPTextNewBox follows
    /// its key and focus events to mark the item edited, validate the address and hand it to the data item.
    /// </summary>
    public class CustomIPAddressControl : TextBox
    {
    }
}
