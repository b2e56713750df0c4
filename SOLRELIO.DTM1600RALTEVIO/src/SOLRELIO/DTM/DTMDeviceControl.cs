using System.Windows.Controls;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Base of a device view of a DTM (CoriolisMassFlowmeterModuleAddInView): a WPF user control.
    /// </summary>
    public class DTMDeviceControl : UserControl
    {
    }
}
