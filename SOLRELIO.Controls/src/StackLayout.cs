/*
 * Builds its child controls from Definition when Initialize is called and stacks them in the
 * panel. Device, Definition and Controller must be set before that call. Enabled and Visible keep
 * their own flag and apply it on the UI thread through the dispatcher, so they can be set from any
 * thread. Close only unregisters from the device. Dispose unregisters too and also drops the
 * control list, the children and every reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Stack panel that lays out the child controls of its layout definition one below the other
    /// (any LayoutDefinition). Mediators show and hide it through Visible.
    /// </summary>
    public class StackLayout : StackPanel, IControl, IDisposable, IContainerControl, IControlEx
    {
        private bool _Enabled = true;
        private bool _Visible = true;

        public IDPIContainer Container { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDevice Device { get; set; }
        public IWidgetController Controller { get; set; }
        public ControlCollection ControlList { get; set; }

        /// <summary>
        /// Keeps the flag, then applies it to IsEnabled through Dispatcher.Invoke, which blocks
        /// until the UI thread has done it.
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                Dispatcher.Invoke(new Action(() => IsEnabled = value));
            }
        }

        /// <summary>
        /// False collapses the panel so it takes no space.
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                Dispatcher.Invoke(new Action(() => Visibility = value ? Visibility.Visible : Visibility.Collapsed));
            }
        }

        public StackLayout()
        {
            ControlList = new ControlCollection();
        }

        public void Initialize()
        {
            // Registration happens first. A null Device or Definition throws here, before any
            // child is built.
            Device.RegisterControlWithRule(this);
            foreach (IConfigurationElement configurationElement in Definition.Children)
            {
                // Each child definition is passed to the device's ControlFactory with this panel
                // as parent. The cast assumes every child element is a ControlDefinition.
                Children.Add(Device.ControlFactory.CreateControl(Controller, this, (ControlDefinition)configurationElement) as UIElement);
            }
            IsEnabled = Definition.Enabled;
            // Setting Visible through the property makes the collapse run through the dispatcher.
            Visible = Definition.Visible;
        }

        public void Close()
        {
            Device.RemoveControl(this);
        }

        public void Dispose()
        {
            // Each reference is set to null once released, so a second Dispose skips the control
            // list and the device and only clears again.
            if (ControlList != null)
            {
                ControlList.Dispose();
                ControlList = null;
            }
            Children.Clear();
            if (Device != null)
            {
                Device.RemoveControl(this);
                Device = null;
            }
            Controller = null;
            Container = null;
            Definition = null;
        }
    }
}
