/*
 * Hosts configured child controls inside a WPF Expander whose header text comes from the device's
 * resource provider. Device, Definition and Controller must be assigned before Initialize, which
 * runs BuildLayout. BuildLayout creates a child for each entry in Definition.Children through the
 * device control factory, applies the margin and header, and subscribes to language changes so the
 * header is looked up again. Enabled and Visible store their value and push it to the UI thread
 * synchronously, so they can be set from any thread. Close and Dispose both detach the language
 * handler and unregister the control from the device.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using SOLRELIO.Network;
    using SOLRELIO.UI;
    using SOLRELIO.Common;
    using SOLRELIO.Util;
    using SOLRELIO.Localization;
    using SOLRELIO.Configuration;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class ExpanderLayout : Expander, IControl, IDisposable, IContainerControl, IControlEx, ILocalizable
    {
        #region public properties

        public bool _Visible;

        /// <summary>
        /// Gets or sets the Container of the control.
        /// </summary>
        public IDPIContainer Container
        {
            get;
            set;
        }

        public bool _Enabled = true;

        /// <summary>
        /// Handles the List of the Controls
        /// </summary>
        public ControlCollection ControlList
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the ControlDefinition for the device control.
        /// </summary>
        public ControlDefinition Definition
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the Widget used by the control.
        /// </summary>
        public IWidgetController Controller
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the Device used by the control.
        /// </summary>
        public IDevice Device
        {
            get;
            set;
        }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }

            set
            {
                _Enabled = value;
                // Dispatcher.Invoke is synchronous, so the setter returns only after IsEnabled has
                // changed on the UI thread; the field is written first, so the getter already
                // reports the new value.
                Dispatcher.Invoke(
               new System.Action(
               () =>
               {
                   IsEnabled = value;
               }));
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
                _Visible = value;
                // Runs on the UI thread and blocks until done; false maps to Collapsed rather than
                // Hidden, so the expander gives up its layout space.
                Dispatcher.Invoke(
               new System.Action(
               () =>
               {
                   if (value)
                   {
                       Visibility = Visibility.Visible;
                   }
                   else
                   {
                       Visibility = Visibility.Collapsed;
                   }
               }));
            }
        }
        #endregion public properties

        public ExpanderLayout()
        {
            ControlList = new ControlCollection();
        }

        private void ApplyLabels()
        {
            Header = Device.ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// Initialize the control
        /// </summary>
        public void Initialize()
        {
            GroupLayoutDefinition layout = Definition as GroupLayoutDefinition;
            BuildLayout(layout);

            this.IsExpanded = true;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
            this.IsEnabled = Definition.Enabled;
        }

        private void BuildLayout(GroupLayoutDefinition layout)
        {
            // Each child is registered and created inside its own try block, so a child that fails
            // is logged and the remaining children are still added.
            foreach (IConfigurationElement configurationElement in Definition.Children)
            {
                ControlDefinition child = (ControlDefinition)configurationElement;

                try
                {
                    Device.RegisterControlWithRule(this);
                    AddControl(child);
                }
                catch (System.Exception exception)
                {
                    Log.Error("Exception Captured", exception);
                }
            }

            // The margin text must hold four comma-separated numbers in left, top, right, bottom
            // order, parsed with the current culture. For example "10,5,10,5" gives Left 10, Top
            // 5, Right 10, Bottom 5; fewer than four parts throws IndexOutOfRangeException.
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] margin = Definition.Margin.Split(',');
                Margin = new Thickness
                {
                    Left = Convert.ToDouble(margin[0]),
                    Top = Convert.ToDouble(margin[1]),
                    Right = Convert.ToDouble(margin[2]),
                    Bottom = Convert.ToDouble(margin[3])
                };
            }

            ApplyLabels();
            // Subscribed on each BuildLayout call; Close and Dispose remove it with a new but
            // equal delegate, which matches because delegate equality compares target and method.
            Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
            // The factory receives this expander as the parent, and the created control becomes
            // the expander's content.
            IControl control = Device.ControlFactory.CreateControl(Controller, this, controlDefinition);
            Content = control;
        }

        private delegate void RemoveControlDelegate(string name);

        public void RemoveControlHandler(string name)
        {
            if (ControlList.Contains(name))
            {
                IControl child = ControlList[name];
            }
        }

        public void RemoveControl(string name)
        {
            // Runs RemoveControlHandler synchronously on the dispatcher thread with name as its
            // one argument, so callers on any thread wait for it.
            this.Dispatcher.Invoke(new RemoveControlDelegate(this.RemoveControlHandler), name);
        }

        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        public void Close()
        {
            // Unregisters from the device, then detaches the language handler; detaching a handler
            // that is no longer attached does nothing.
            Device.RemoveControl(this);
            Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposable)
        {
            // Each reference is nulled after release, so a repeated Dispose fails the null checks
            // and does not dispose the list or detach and unregister a second time.
            if (disposable)
            {
                if (this.ControlList != null)
                {
                    this.ControlList.Dispose();
                    this.ControlList = null;
                }

                if (this.Device != null)
                {
                    this.Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(this.ResourceProvider_LanguageChanged);
                    this.Device.RemoveControl(this);
                    this.Device = null;
                }

                this.Controller = null;
                this.Container = null;
                this.Definition = null;
            }
        }
        #endregion
    }
}
