/*
 * Builds a tab control from a TabControlDefinition. Initialize applies max width and margin,
 * registers the control with the device, and has the device's control factory create one control
 * per TabItemDefinition child. Each created control is added as a tab item. Enabled and Visible
 * keep their own flags and marshal the WPF property change onto the dispatcher thread. Disposal
 * releases the child collection, clears the items, unregisters from the device and drops the
 * references to definition, device, controller and container.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Common;



namespace SOLRELIO.Controls
{
    public class TabControlLayout : TabControl, SOLRELIO.UI.IControl, IDisposable, SOLRELIO.UI.IContainerControl, IControlEx, SOLRELIO.Localization.ILocalizable
    {
        /// <summary>
        /// Both flags start false and change only through their properties. Enabled returns this
        /// flag, not the IsEnabled value that Initialize sets from the definition.
        /// </summary>
        public bool _Enabled = false;
        public bool _Visible = false;

        public SOLRELIO.UI.IDPIContainer Container { get; set; }

        public SOLRELIO.Common.ControlDefinition Definition { get; set; }
        
        public SOLRELIO.Network.IDevice Device {get;set;}
        
        public SOLRELIO.UI.IWidgetController Controller { get; set; }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(delegate()
                    {
                        _Enabled = value;
                        this.IsEnabled = value;
                    });
                }
                else
                {
                    _Enabled = value;
                    this.IsEnabled = value;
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
                // The flag is set on the calling thread before the visibility change is
                // marshalled, and false collapses the control.
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(delegate()
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    });
                }
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public SOLRELIO.UI.ControlCollection ControlList { get; set; }

        /// <summary>
        /// Initializes a new instance of the TabControlLayout class.
        /// </summary>
        public TabControlLayout()
        {
            ControlList = new ControlCollection();
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The child collection is disposed and the items are cleared before the control
        /// unregisters from the device. Device is unregistered and nulled only when it was set.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }

                this.Items.Clear();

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

        public virtual void Initialize()
        {
            TabControlDefinition def = Definition as TabControlDefinition;
            // A MaxWidth of zero or below leaves the WPF default.
            if (Definition.MaxWidth > 0)
            {
                this.MaxWidth = Definition.MaxWidth;
            }

            if (!string.IsNullOrWhiteSpace(def.Margin))
            {
                string[] m = Definition.Margin.Split(new char[] { ',' });
                this.Margin = new Thickness(Convert.ToDouble(m[0]), Convert.ToDouble(m[1]), Convert.ToDouble(m[2]), Convert.ToDouble(m[3]));
            }


            // Children are built before IsEnabled is applied, so the definition's flag then
            // governs the whole control, new tabs included.
            BuildLayout(def);
            this.IsEnabled = Definition.Enabled;
        }

        private void BuildLayout(TabControlDefinition layout)
        {
            Device.RegisterControlWithRule(this);

            // Each child must be a TabItemDefinition, or the foreach cast throws
            // InvalidCastException. Whatever the factory returns goes straight into Items.
            foreach (TabItemDefinition li in layout.Children)
            {
                IControl control = Device.ControlFactory.CreateControl(Controller, this, li);
                this.Items.Add(control);
            }
        }

        public void AddControl(SOLRELIO.Common.ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Close only unregisters from the device; clearing references and items is left to
        /// Dispose.
        /// </summary>
        public void Close()
        {
            Device.RemoveControl(this);         
        }

        #region ILocalizable
        public void OnCultureChanged(string culture)
        {
             
        }
        #endregion
    }
}
