/*
 * Lays out configured child controls in a WPF DockPanel. Initialize takes the
 * DockLayoutDefinition, sets LastChildFill, registers with the device's rules, creates each child
 * through the device's control factory and docks it by its Dock string, then applies margin and
 * enabled state. Nested DockLayouts other than one named Layout are wrapped in a scroll viewer.
 * Enabled and Visible may be set from any thread, and Dispose releases children and detaches from
 * the device.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLRELIO.Controls
{
    public class DockLayout : DockPanel, IControl, IDisposable, IContainerControl, IControlEx, ILocalizable
    {
        /// <summary>
        /// Maps configuration Dock strings to Dock values; keys are case-sensitive, and an empty or
        /// unknown value leaves the child at DockPanel's default, Left.
        /// </summary>
        protected static Dictionary<string, Dock> DockDictionary;
        public bool _Enabled = false;
        public bool _Visible = false;
        public IDPIContainer Container { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDevice Device { get; set; }
        public IWidgetController Controller { get; set; }
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Off the UI thread the change runs synchronously on the dispatcher, because
                // IsEnabled can only be set on the thread that owns the control.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        _Enabled = value;
                        IsEnabled = value;
                    }));
                }
                else
                {
                    _Enabled = value;
                    IsEnabled = value;
                }
            }
        }
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                // The flag changes on the calling thread before the dispatch; false collapses the
                // panel so it takes no layout space.
                _Visible = value;
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }));
                }
                else
                {
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        public ControlCollection ControlList { get; set; }
        static DockLayout()
        {
            DockDictionary = new Dictionary<string, Dock>();
            DockDictionary["Left"] = Dock.Left;
            DockDictionary["Right"] = Dock.Right;
            DockDictionary["Top"] = Dock.Top;
            DockDictionary["Bottom"] = Dock.Bottom;
        }
        public DockLayout()
        {
            ControlList = new ControlCollection();
        }
        public void Initialize()
        {
            // Definition must be a DockLayoutDefinition; children are built before margin and
            // enabled state are applied.
            DockLayoutDefinition Config = Definition as DockLayoutDefinition;
            BuildLayout(Config);
            // Local navigation keeps tab-index ordering within this panel.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
            if (!string.IsNullOrWhiteSpace(Config.Margin))
            {
                string[] margins = Config.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }
            IsEnabled = Definition.Enabled;
        }

        /// <summary>
        /// Builds the layout.
        /// </summary>
        /// <param name="layout"></param>
        private void BuildLayout(DockLayoutDefinition layout)
        {
            // With LastChildFill the last child added fills the remaining space, so configuration
            // order decides which control fills.
            LastChildFill = layout.IsLastChildFill;
            Device.RegisterControlWithRule(this);
            foreach (IConfigurationElement configurationElement in layout.Children)
            {
                // Each child element is cast directly; an element that is not a ControlDefinition
                // throws.
                ControlDefinition controlDefinition = (ControlDefinition)configurationElement;
                AddControl(controlDefinition);
            }
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
            IControl childControl = Device.ControlFactory.CreateControl(Controller, this, controlDefinition);

            if ((controlDefinition.Name != "Layout") && (controlDefinition.TypeOf == "DockLayout"))
            {
                // The scroll viewer becomes the panel's direct child, so Dock is set on it rather
                // than on the wrapped control, since DockPanel only reads Dock from its own
                // children.
                ScrollViewer scrollView = new ScrollViewer();
                scrollView.HorizontalScrollBarVisibility =
                    System.Windows.Controls.ScrollBarVisibility.Auto;
                scrollView.VerticalScrollBarVisibility =
                    System.Windows.Controls.ScrollBarVisibility.Auto;
                scrollView.PageRight();
                scrollView.CanContentScroll = true;
                scrollView.Content = childControl;
                if (!string.IsNullOrEmpty(controlDefinition.Dock) && DockDictionary.ContainsKey(controlDefinition.Dock))
                {
                    DockPanel.SetDock(scrollView, DockDictionary[controlDefinition.Dock]);
                }
                Children.Add(scrollView);
            }
            else
            {
                if (!string.IsNullOrEmpty(controlDefinition.Dock) && DockDictionary.ContainsKey(controlDefinition.Dock))
                {
                    DockPanel.SetDock(childControl as UIElement, DockDictionary[controlDefinition.Dock]);
                }
                Children.Add(childControl as UIElement);
            }
        }

        /// <summary>
        /// Close control
        /// </summary>
        public void Close()
        {
            // Detaches from the device without disposing children.
            Device.RemoveControl(this);
        }

        public void OnCultureChanged(string culture) { }

        /// <summary>
        /// Dispose off objects
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Fields are nulled after release, so a second Dispose skips disposing ControlList
                // and calling RemoveControl again.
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
}
