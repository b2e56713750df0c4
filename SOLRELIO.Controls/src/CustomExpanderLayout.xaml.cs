/*
 * An expander that hosts child controls described by a ControlDefinition, with a header localized
 * through the device's resource provider. Initialize must run after Device, Controller and
 * Definition are assigned. It subscribes to language changes, sets the header, builds each child
 * through the device's control factory, and then applies margin, expansion and enablement. The
 * Enabled and Visible setters marshal onto the UI thread, so callers on worker threads can use
 * them. Close and Dispose both undo the language subscription and unregister the expander from the
 * device.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.CodeDom.Compiler;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Automation.Peers;
    using SOLRELIO.Network;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;

    public class CustomExpanderLayout : Expander, IControl, IContainerControl, IControlEx
    {

        /// <summary>
        /// Backing field for Enabled; it is public, so a direct write here skips the dispatcher and
        /// leaves IsEnabled untouched.
        /// </summary>
        public bool _Enabled = false;
        public bool _Visible = false;
        public IDPIContainer Container { get; set; }

        public CustomExpanderLayout()
        {
            this.ControlList = new ControlCollection();
        }
        #region IProperties
        public ControlCollection ControlList { get; set; }
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IDevice Device { get; set; }
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                // Dispatcher.Invoke is synchronous, so when the setter returns on a worker thread,
                // the field and IsEnabled already hold the new value.
                if (!this.Dispatcher.CheckAccess())
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this._Enabled = value;
                        this.IsEnabled = value;
                    }));
                else
                {
                    this._Enabled = value;
                    this.IsEnabled = value;
                }

            }
        }


        public bool Visible
        {
            get
            {
                return this._Visible;
            }
            set
            {
                // _Visible is stored on the caller's thread and only the Visibility change is
                // marshalled; false collapses the control, so it takes no layout space.
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }));
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }



        #endregion IProperties

        private void ApplyLabels()
        {
           
            // Replaces Header with the localized plain string, which also discards any styled
            // TextBlock that SetLabelText set earlier.
            this.Header = Device.ResourceProvider.GetString(Definition.Label);
        }

        #region IControl

        public void Initialize()
        {
            // Close and Dispose remove this handler with a new delegate instance, which still
            // matches because delegate equality compares target and method.
            Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            this.ApplyLabels();


            foreach (ControlDefinition item in this.Definition.Children)
            {
                try
                {
                    // Both calls sit inside the try, so if either fails for one child the error is
                    // logged and the loop continues with the next child.
                    Device.RegisterControlWithRule(this);
                    AddControl(item);
                }
                catch (Exception ex)
                {
                    Log.Error("Exception Captured", ex);
                }
            }

            // Margin is read as "left,top,right,bottom", so "4,2,4,2" gives Thickness(4,2,4,2);
            // fewer than four parts or a non-numeric part throws here, outside any catch.
            if (!string.IsNullOrWhiteSpace(this.Definition.Margin))
            {
                string[] mar = this.Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(mar[0]),Convert.ToDouble(mar[1]),
                                        Convert.ToDouble(mar[2]),Convert.ToDouble(mar[3]));
            }
            // Starts expanded; Local tab navigation orders TabIndex values relative to this
            // expander's own subtree.
            this.IsExpanded = true;
            this.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            this.IsEnabled = this.Definition.Enabled;

        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
            // Content holds a single element, so each call replaces the previous child, and after
            // Initialize only the control for the last child definition is shown.
            IControl newControl = Device.ControlFactory.CreateControl(this.Controller, this, controlDefinition);
            
            this.Content = newControl;
        }

        public void SetLabel(string Label)
        {

            SetLabelText(Device.ResourceProvider.GetString(Label));
        }

        /// <summary>
        /// Wraps the text in a semibold 12-point TextBlock; the next language change replaces it
        /// through ApplyLabels with a plain string.
        /// </summary>
        public void SetLabelText(string text)
        {
            TextBlock label = new TextBlock();

            label.FontWeight = FontWeights.SemiBold;
            label.FontSize = 12.0;
            label.Text = text;
            this.Header = label;
        }


        private delegate void RemoveControlDelegate(string name);
        public void RemoveControlHandler(string name)
        {
            if (this.ControlList.Contains(name))
            {
                IControl item = ControlList[name];
            }
        }

        public void RemoveControl(string name)
        {
            // Runs the handler synchronously on the UI thread, so the caller blocks until it
            // finishes.
            this.Dispatcher.Invoke(new RemoveControlDelegate(RemoveControlHandler), name);

        }


        public void OnCultureChanged(string culture)
        {

            ApplyLabels();
        }

        public void Close()
        {

            Device.RemoveControl(this);
            Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        #endregion IControl

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposable)
        {
            // Only the managed branch does work: it releases the child collection, detaches from
            // the language event and the device, and drops references so the expander keeps none
            // of them alive.
            if (disposable)
            {
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }
                if (Device != null)
                {
                    Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                    Device.RemoveControl(this);
                    Device = null;
                }
                this.Controller = null;
                this.Container = null;
                this.Definition = null;

            }
        }
        #endregion IDisposable
    }
}
