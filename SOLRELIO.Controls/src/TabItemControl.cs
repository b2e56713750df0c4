/*
 * WPF tab item built from a TabItemDefinition. Initialize applies the definition's maximum width,
 * margin, enabled and visible settings, then creates the tab's header and body content through the
 * Device's control factory. The Device registers the tab while the layout is built and forgets it
 * again on Close or Dispose. The tab owns a ControlCollection that is created in the constructor
 * and disposed with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.Controls
{
    public class TabItemControl : TabItem, IControl, IDisposable, IContainerControl, IControlEx, ILocalizable
    {
        #region PublicProperites

        public IDPIContainer Container { get; set; }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IDevice Device { get; set; }

        public bool _Enabled = false;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Both the flag and IsEnabled are written on the UI thread; when called from
                // another thread, Invoke blocks until both are set.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() => { _Enabled = value; this.IsEnabled = value; }));
                }
                else
                {
                    _Enabled = value;
                    this.IsEnabled = value;
                }
            }
        }

        public bool _Visible = false;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // The flag is stored on the calling thread before the Visibility change is
                // marshalled, and false collapses the tab rather than hiding it.
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() => { this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
                }
                else
                {
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }


        public ControlCollection ControlList { get; set; }

        #endregion PublicProperites

        #region Initilization

        /// <summary>
        /// Initializes a new instance of the TabItemControl class.
        /// </summary>
        public TabItemControl()
        {
            ControlList = new ControlCollection();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (ControlList != null)
                {
                    // After disposal ControlList is null.
                    ControlList.Dispose();
                    ControlList = null;
                }

                if (Device != null)
                {
                    // Unregisters the tab from the Device that registered it in BuildLayout.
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
            // Definition must be a TabItemDefinition with Header and Body elements; otherwise
            // layout, header or body is null when dereferenced.
            TabItemDefinition layout = this.Definition as TabItemDefinition;
            // A MaxWidth of zero or less keeps WPF's unlimited default.
            if (this.Definition.MaxWidth > 0)
            {
                this.MaxWidth = this.Definition.MaxWidth;
            }

            if (!string.IsNullOrWhiteSpace(layout.Margin))
            {
                // Margin is read as left,top,right,bottom and needs at least four numbers parsed
                // with the current culture; for example "5,0,5,0" gives Thickness(5,0,5,0).
                string[] values = this.Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(values[0]), Convert.ToDouble(values[1]), Convert.ToDouble(values[2]), Convert.ToDouble(values[3]));
            }
            this.BuildLayout(layout);
           
            // This sets WPF state directly rather than through Enabled and Visible, so _Enabled
            // and _Visible keep their earlier values.
            this.IsEnabled = Definition.Enabled;
            this.Visibility = this.Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #region BuildLayout

        private void BuildLayout(TabItemDefinition layout)
        {
           
            // The tab is registered with the Device before its children are created, and Close and
            // Dispose undo this through RemoveControl.
            Device.RegisterControlWithRule(this);

            TabHeaderDefinition header = layout.GetElement("Header") as TabHeaderDefinition;

            // Only the first header child is used: the loop breaks after creating it. With no
            // children, Header stays unset.
            foreach (ControlDefinition childDefinition in header.Children)
            {
                this.Header = Device.ControlFactory.CreateControl(Controller, this, childDefinition);
                break;
            }


            TabBodyDefinition body = layout.GetElement("Body") as TabBodyDefinition;

            // As with the header, only the first body child becomes Content and the rest are
            // ignored.
            foreach (ControlDefinition childDefinition in body.Children)
            {
                this.Content = Device.ControlFactory.CreateControl(Controller, this, childDefinition);
                break;
            }
        }

        #endregion BuildLayout

        #endregion Initiliazation

        #region SharingInfo

        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }

        #endregion SharingInfo

        #region ControlMethods

        public void Close()
        {
            // Close only unregisters the tab; references and ControlList are released by Dispose.
            Device.RemoveControl(this);
        }

        public void OnCultureChanged(string culture)
        {
        }

        #endregion ControlMethods
    }
}
