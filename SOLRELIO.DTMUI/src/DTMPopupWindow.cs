using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using SOLRELIO.Controls;
using SOLRELIO.Network;
using SOLRELIO.UI;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A window of the DTM showing one use case (a widget of the UI configuration), built by the
    /// device's control factory when the window loads, and activated; its widget's controller holds
    /// the window under "myWindow". Launch shows it modally (it is closed when Launch returns); a
    /// widget asking to close closes the window. The static members bring a screen's window back to
    /// the front after a message box (GetWindowHandle, SetForegroundWindow).
    /// </summary>
    public class DTMPopupWindow : DeviceWidgetWindow
    {
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public DTMPopupWindow(IDevice device)
            : base(device is DTMUIDevice ? ((DTMUIDevice)device).Container : null)
        {
            Device = device;
        }

        /// <summary>
        /// The handle of a WPF window (zero for none).
        /// </summary>
        public static IntPtr GetWindowHandle(Window window)
        {
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }

        /// <summary>
        /// Shows the use case and returns when the window is closed; false when the UI configuration
        /// has no such widget.
        /// </summary>
        public bool Launch(string useCaseName)
        {
            if (!SetWidget(useCaseName))
            {
                return false;
            }
            ShowDialog();
            return true;
        }

        /// <summary>
        /// Shows the use case beside the DTM's view; the window is disposed when closed.
        /// </summary>
        public bool LaunchModeless(string useCaseName)
        {
            if (!SetWidget(useCaseName))
            {
                Dispose();
                return false;
            }
            Closed += (sender, eventArgs) => Dispose();
            Show();
            return true;
        }

        private bool SetWidget(string useCaseName)
        {
            WidgetDefinition = Device != null && Device.DeviceConfiguration != null ? Device.DeviceConfiguration.GetWidgetDefinition(useCaseName) : null;
            return WidgetDefinition != null;
        }

        public override void WindowLoaded(object sender, RoutedEventArgs e)
        {
            base.WindowLoaded(sender, e);
            if (_Widget != null)
            {
                // The screens' Cancel (CancelOperation) closes the window its widget holds here.
                ((IControl)_Widget).Controller.SetObject("myWindow", this);
                _Widget.RequestCloseWidget += WidgetRequestClose;
                _Widget.ActivateWidget();
            }
        }

        private void WidgetRequestClose(object source, EventArgs eventArgs)
        {
            _Widget.RequestCloseWidget -= WidgetRequestClose;
            Close();
        }

        /// <summary>
        /// The widget is closed (its mediators told, its controller unregistered from the device)
        /// before the window lets it go.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            IControl widget = _Widget as IControl;
            if (disposable && widget != null)
            {
                widget.Close();
            }
            base.Dispose(disposable);
        }
    }
}
