/*
 * Sets up a fixed-size dialog window that sizes to its content, opens centred on screen and stays
 * out of the taskbar. Its system-menu Close command is greyed once the native handle exists, while
 * Escape still closes it. The constructor wires lifecycle events to virtual handlers for
 * subclasses to override. Dispose unhooks those same handlers and drops the two service
 * references.
 */
using SOLRELIO.Localization;
using SOLRELIO.UI;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace SOLRELIO.Controls
{
    public class WindowWithOutClose : Window, IDisposable
    {
        #region VAR
        /// <summary>
        /// These are Win32 flag values for EnableMenuItem. MF_BYCOMMAND is zero, so the item is
        /// identified by command ID and the combined flag is just MF_GRAYED.
        /// </summary>
        private const uint MF_BYCOMMAND = 0x00000000u;
        private const uint MF_GRAYED = 0x00000001u;
        private const uint SC_CLOSE = 0xF060u;
        private const uint GW_HWNDNEXT = 2u;
        #endregion VAR

        #region WINDOW_API
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        /// <summary>
        /// The handle is IntPtr.Zero until the window's source has been initialized.
        /// </summary>
        public static IntPtr GetWindowHandle(Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }
        #endregion WINDOW_API

        #region Properties
        public IDPIContainer Container { get; set; }
        protected IResourceProvider ResourceProvider { get; set; }
        public bool IsClosed { get; set; }
        #endregion Properties

        #region INITIALIZE
        public WindowWithOutClose()
        {
            // A missing "ApplicationIcon" resource or missing application is logged rather than
            // failing construction. The as cast leaves Icon null if the resource is not an image.
            try
            {
                Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception ex)
            {
                Log.ErrorException("Exception captured while setting window properties", ex);
            }

            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Every handler added here is removed in Dispose(bool), so any new subscription needs
            // a matching removal there.
            Loaded += WindowLoaded;
            Closing += WindowClosing;
            Unloaded += WindowUnloaded;
            KeyDown += WindowKeyDown;
            Closed += WindowClosed;

            Activate();
            Focus();
        }

        public virtual void WindowLoaded(object sender, RoutedEventArgs e) { }
        public virtual void WindowKeyDown(object sender, KeyEventArgs e)
        {
            // Escape is a way to close the window while Close is greyed, so overrides that skip
            // the base call lose it.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        public virtual void WindowClosing(object sender, CancelEventArgs e) { }
        public virtual void WindowClosed(object sender, EventArgs e) { }
        public virtual void WindowUnloaded(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// The system menu only exists after the HWND is created, so the Close item is greyed here
        /// rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowInteropHelper interop = new WindowInteropHelper(this);

            if (interop != null)
            {
                IntPtr m_Hwnd = interop.Handle;
                // Passing false returns the window's own menu copy instead of resetting it to the
                // default menu.
                IntPtr systemMenuHandle = GetSystemMenu(interop.Handle, false);
                EnableMenuItem(systemMenuHandle, SC_CLOSE, MF_GRAYED);
            }
        }
        #endregion INITIALIZE

        #region DISPOSABLE
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the true branch does any work, and it does not close the window.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                ResourceProvider = null;
                Container = null;
                
                Loaded -= WindowLoaded;
                Closing -= WindowClosing;
                Unloaded -= WindowUnloaded;
                KeyDown -= WindowKeyDown;
                Closed -= WindowClosed;
            }
        }
        #endregion DISPOSABLE
    }
}
