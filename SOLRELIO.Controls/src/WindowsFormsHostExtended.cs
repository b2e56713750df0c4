using System.Windows.Forms.Integration;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The WinForms host the chart controls of the screens place in their XAML (a WinForms panel holding the
    /// chart inside a WPF layout); they show, hide and dispose it like any WindowsFormsHost.
    /// </summary>
    public class WindowsFormsHostExtended : WindowsFormsHost
    {
    }
}
