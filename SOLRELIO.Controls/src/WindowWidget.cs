/*
 * Provides a base window that sizes to its content, cannot be resized, opens centred and takes an
 * existing application window as owner, plus a window that hosts one device widget. The base
 * constructor attaches the virtual lifecycle handlers, which subclasses override rather than
 * subscribe to again. When DeviceWidgetWindow loads, it builds its widget from Device, Container
 * and WidgetDefinition and makes it the content, so the caller must set Device and
 * WidgetDefinition before the window is shown. On closing, the widget may veto the close. The
 * _Closed flag, shared between WindowClosing and WidgetClosed, keeps the widget from being closed
 * a second time from its own closed event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.Controls
{
    public class WindowControl : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// Not read by this class; DeviceWidgetWindow sets it and passes it to the widget factory.
        /// </summary>
        public IDPIContainer Container { get; set; }
        protected SOLRELIO.Localization.IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// The new window is owned by the second-newest open window when there are more than two,
        /// otherwise by the first unless that is the new window itself. With no open windows, indexing throws.
        /// </summary>
        public WindowControl()
        {
            if (Application.Current != null)
            {
                object ApplicationIcon = Application.Current.TryFindResource("ApplicationIcon");
                if (null != ApplicationIcon)
                {
                    this.Icon = ApplicationIcon as ImageSource;
                }

                // Example: with Count 3, the window at index 1 becomes the owner.
                if (Application.Current.Windows.Count > 2)
                {
                    Owner = Application.Current.Windows[Application.Current.Windows.Count - 2];
                }
                else if (Application.Current.Windows[0] != this)
                {
                    Owner = Application.Current.Windows[0];
                }                
            }
            this.ShowInTaskbar = true;
            ResizeMode = ResizeMode.NoResize;
            // With WidthAndHeight sizing, a window whose content is set later (as
            // DeviceWidgetWindow does on Loaded) takes its size from that content.
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            
            // Each handler is wrapped in a new delegate, yet the removals in WindowUnloaded and
            // Dispose still match, because delegates compare equal by target and method.
            Loaded += new RoutedEventHandler(WindowLoaded);
            Closing += new CancelEventHandler(WindowClosing);
            Unloaded += new RoutedEventHandler(WindowUnloaded);
            KeyDown += new KeyEventHandler(WindowKeyDown);
            Closed += new EventHandler(WindowClosed);

            Activate();
            Focus();

        }

        public virtual void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }
        public virtual void WindowKeyDown(object sender, KeyEventArgs e)
        {
            //Close the window on pressing Escape key
            if (e.Key == Key.Escape)
            {
                // Close raises Closing, so an override of WindowClosing can cancel this Escape
                // close.
                Close();
            }
        }

        public virtual void WindowClosing(object sender, CancelEventArgs e)
        {
        }

        public virtual void WindowClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes Closing, Unloaded and Closed only; Loaded and KeyDown stay attached until
        /// Dispose.
        /// </summary>
        public virtual void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            Closing -= new CancelEventHandler(WindowClosing);
            Unloaded -= new RoutedEventHandler(WindowUnloaded);
            Closed -= new EventHandler(WindowClosed);
        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Removing a handler that WindowUnloaded already removed has no effect, so Dispose
                // after unload does not fail here.
                Loaded -= new RoutedEventHandler(WindowLoaded);
                KeyDown -= new KeyEventHandler(WindowKeyDown);
                Closing -= new CancelEventHandler(WindowClosing);
                Closed -= new EventHandler(WindowClosed);
                Unloaded -= new RoutedEventHandler(WindowUnloaded);
            }
        }
         
         #endregion
    }



    public class DeviceWidgetWindow : SOLRELIO.Controls.WindowControl
    {
        public WidgetDefinition WidgetDefinition {get; set;}
        public IDevice Device {get; set;}
        protected IWidget _Widget;
        /// <summary>
        /// True once the window close has been accepted, or once WidgetClosed has closed the widget
        /// itself.
        /// </summary>
        bool _Closed = false;

        /// <summary>
        /// The base constructor has already run and attached the handlers; Device and
        /// WidgetDefinition are still unset at this point.
        /// </summary>
        public DeviceWidgetWindow(IDPIContainer container)
 	        : base()
        {
            this.Container = container;
        }

        #region EventHandler Methods
        /// <summary>
        /// Asks the widget before closing. When it refuses, the close is cancelled, but its
        /// request-close handler stays removed.
        /// </summary>
        public override void WindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                if (null != _Widget)
                {
                    _Widget.RequestCloseWidget -= this.WidgetRequestClose;
                    if (_Widget.PrepareToClose() == false)
                    {
                        e.Cancel = true;
                        _Closed = false;
                        return;
                    }
                    
                    // Tells a later WidgetClosed call that the close is already under way, so it
                    // only unsubscribes.
                    _Closed = true;                    
                }
            }
            catch (System.Exception ex)
            {
                // If PrepareToClose throws, Cancel stays false and the window closes anyway, with
                // _Closed left as it was.
                Log.Error("Exception captured while closing window", ex);
            }
        }

        public override void WindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null argument is passed to the factory unchanged. If this call throws,
                // Content is left as it was; if it returns null, Content becomes null.
                _Widget = Device.ControlFactory.CreateWidget(Container, Device, null, this.WidgetDefinition);

                if (null != _Widget)
                {
                    _Widget.RequestCloseWidget += this.WidgetRequestClose;
                    _Widget.WidgetClosed += this.WidgetClosed;
                    // Handlers are attached before the widget becomes content, so the widget can
                    // already raise events while it is being laid out.
                    _Widget.EnableCloseWidget = true;
                }

                // Content is assigned only after the handlers are attached.
                this.Content = _Widget;
            }
            catch (System.Exception ex)
            {
                Log.Error("Exception captured while loading window and its content", ex);
            }
        }

        /// <summary>
        /// _Closed tells whether the window close already happened. If not, this marks the widget
        /// closed and closes it once before unsubscribing.
        /// </summary>
        void WidgetClosed(object source, EventArgs ev)
        {
            if (_Closed)
            {
                _Widget.WidgetClosed -= this.WidgetClosed;
            }
            else
            {
                _Closed = true;
                _Widget.Close();
                _Widget.WidgetClosed -= this.WidgetClosed;
            }
        }

        void WidgetRequestClose(object source, EventArgs ev)
        {
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Disposes the widget and the definition owned by this window; each reference is cleared,
        /// so repeated calls skip them.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {                
                // The widget is cast to IDisposable here, so the factory must return a widget that
                // implements it.
                if (null != _Widget)
                {
                    _Widget.RequestCloseWidget -= this.WidgetRequestClose;
                    ((System.IDisposable)_Widget).Dispose();
                    _Widget = null;
                }

                if (null != WidgetDefinition)
                {
                    WidgetDefinition.Dispose();
                    WidgetDefinition = null;
                }
            }

            // The base call removes the window's own lifecycle handlers after the widget and
            // definition have been released.
            base.Dispose(disposable);
        }
        #endregion
    }
}
