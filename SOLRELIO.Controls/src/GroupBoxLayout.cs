/*
 * Shows one child control inside a gray-bordered WPF group box whose header is a localized label.
 * Initialize requires Definition, Controller and Device to be set. It registers the box with the
 * device and asks the device's control factory for a control built from the layout's first child
 * definition. It then applies width, minimum width, margin, local tab navigation and enablement.
 * The header follows language changes until Dispose, which also disposes ControlList, removes the
 * box from the device and clears its references; Enabled and Visible may be set from any thread
 * and marshal to the UI thread when needed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System.Windows.Input;


namespace SOLRELIO.Controls
{
    public class GroupBoxLayout : GroupBox, IControl, IDisposable, IContainerControl, IControlEx, ILocalizable
    {      
        #region Constructors
        public GroupBoxLayout()
            : base()
        {
            ControlList = new ControlCollection();
            DataContextChanged += new DependencyPropertyChangedEventHandler(GroupBoxLayout_DataContextChanged);
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call finds ControlList and Device null and skips those steps.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                DataContextChanged -= new DependencyPropertyChangedEventHandler(GroupBoxLayout_DataContextChanged);

                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }
                // Device is cleared only after the LanguageChanged handler is removed and the box
                // is removed from the device, since both steps need the reference.
                if (Device != null)
                {
                    Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                    Device.RemoveControl(this);
                    Device = null;
                }

                Controller = null;
                Container = null;
                Definition = null;
            }
        }
        #endregion

        #region IControl Members

        public IDPIContainer Container { get; set; }
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IDevice Device { get; set; }

        /// <summary>
        /// Backing fields; the Enabled flag does not change the box's IsEnabled, which Initialize
        /// sets from Definition.Enabled.
        /// </summary>
        public bool _Enabled = false;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Off the UI thread the field is written through a synchronous Dispatcher.Invoke,
                // so the new value is in place once the setter returns.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        _Enabled = value;
                    }));
                    return;
                }
                _Enabled = value;
            }
        }

        public bool _Visible = false;
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                // The field is stored at once on the calling thread, but Visibility is a
                // dependency property and can only change on the UI thread; false collapses the
                // box so it takes no layout space.
                _Visible = value;
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Visibility = value ? Visibility.Visible: Visibility.Collapsed;
                    }));
                    return;
                }
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Initialize()
        {
            BorderBrush = new SolidColorBrush(Colors.Gray);
            BorderThickness = new System.Windows.Thickness(1);
            // Definition must be a GroupLayoutDefinition; otherwise the cast yields null and
            // BuildLayout fails on it.
            GroupLayoutDefinition groupLayout = Definition as GroupLayoutDefinition;
            BuildLayout(groupLayout);
            
            // -1 marks Width and MinWidth as unset.
            if (Definition.Width != -1)
            {
                this.Width = Definition.Width;
            }
            if (Definition.MinWidth != -1)
            {
                this.MinWidth = (double)Definition.MinWidth;
            }
            
            if (!String.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] strings = Definition.Margin.Split(new char[] { ',' });
                this.Margin = new Thickness(Convert.ToDouble(strings[0]), Convert.ToDouble(strings[1]), Convert.ToDouble(strings[2]), Convert.ToDouble(strings[3]));
            }
               
            // Local mode lets the Tab key visit the child's elements before focus moves on past
            // the box.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
            // Subscribed after the first header is set; the handler re-reads Definition.Label on
            // every later culture change.
            Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            IsEnabled = Definition.Enabled;
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            Header = Device.ResourceProvider.GetString(Definition.Label);
        }

        void GroupBoxLayout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private void BuildLayout(GroupLayoutDefinition layout)
        {           
            // The box is registered with the device before its child is created.
            Device.RegisterControlWithRule(this);
            if (!String.IsNullOrWhiteSpace(layout.Label))
            {
                Header = Device.ResourceProvider.GetString(layout.Label);
            }
            // The first child is read before the count check, so the layout must contain at least
            // one child; the created control becomes Content only when GetElementCount reports
            // elements.
            ControlDefinition controlDefinition = layout.Children[0] as ControlDefinition;
            IControl control = Device.ControlFactory.CreateControl(Controller, this, controlDefinition);
            if (layout.GetElementCount() > 0)
            {
                Content = control;
            }
        }

        public void AddControl(ControlDefinition controlDefinition)
        {            
        }

        public ControlCollection ControlList { get; set; }

        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Only detaches from the device; unlike Dispose it leaves the language handler and
        /// ControlList in place.
        /// </summary>
        public void Close()
        {
            Device.RemoveControl(this);
        }

        /// <summary>
        /// Replaces the header with a 12-point TextBlock, built on the UI thread because WPF
        /// elements belong to the thread that creates them; a later language change replaces it
        /// again with the localized label string.
        /// </summary>
        public void SetLabelText(string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    TextBlock tb = new TextBlock ();
                    tb.FontSize = 12;
                    tb.Text = text;
                    Header = tb;
                }));
            }
            else
            {
                TextBlock tb = new TextBlock();
                tb.FontSize = 12;
                tb.Text = text;
                Header = tb;
            }
        }

        #endregion

        public void OnCultureChanged(string culture)
        {
            
        }
    }
}
