/*
 * Base WPF user control for configured screen elements. It holds the XAML-settable name, label and
 * style as dependency properties and keeps the Definition, Controller, Device and Container it is
 * wired into. It also mirrors Enabled and Visible onto WPF state. A typical lifetime runs:
 * construction, which hooks Loaded so ApplyControlState runs once the control is in the visual
 * tree; an optional ControlInitialize that builds a Definition from ControlName and ControlLabel;
 * Initialize, after Device is assigned, to subscribe to language changes; and Dispose to undo
 * those subscriptions and drop references. PropertyChanged uses an explicit backing delegate that
 * subclasses raise through OnPropertyChanged.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Base for the configurable screen controls. Enabled and Visible push state to the WPF
    /// IsEnabled and Visibility on the UI thread and record it in _Enabled and _Visible,
    /// which their getters return.
    /// </summary>
    public class Control : UserControl, IControl, IDisposable, IControlEx, ILocalizable, IBindControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with default metadata, so it is null until set; CreateControlDefinition
        /// copies it into Definition.Name, as ControlLabel is copied into Definition.Label.
        /// </summary>
        public static readonly DependencyProperty ControlNameProperty =
            DependencyProperty.Register("ControlName", typeof(string), typeof(Control), new UIPropertyMetadata());
        public string ControlName
        {
            get { return (string)GetValue(ControlNameProperty); }
            set { SetValue(ControlNameProperty, value); }
        }

        public static readonly DependencyProperty ControlLabelProperty =
           DependencyProperty.Register("ControlLabel", typeof(string), typeof(Control), new UIPropertyMetadata());
        public string ControlLabel
        {
            get { return (string)GetValue(ControlLabelProperty); }
            set { SetValue(ControlLabelProperty, value); }
        }

        /// <summary>
        /// Defaults to false; only when true does ControlInitialize replace Definition.
        /// </summary>
        public static readonly DependencyProperty ControlInitializeRequiredProperty =
          DependencyProperty.Register("ControlInitializeRequired", typeof(bool), typeof(Control), new UIPropertyMetadata(false));
        public bool ControlInitializeRequired
        {
            get { return (bool)GetValue(ControlInitializeRequiredProperty); }
            set { SetValue(ControlInitializeRequiredProperty, value); }
        }

        /// <summary>
        /// Defaults to ControlStyle.Wave; each change runs ControlStyleChangedCallback.
        /// </summary>
        public static readonly DependencyProperty ControlTypeProperty =
            DependencyProperty.Register("ControlType", typeof(ControlStyle), typeof(Control), new UIPropertyMetadata(ControlStyle.Wave, new PropertyChangedCallback(ControlStyleChangedCallback)));
     
        public ControlStyle ControlType
        {
            get { return (ControlStyle)GetValue(ControlTypeProperty); }
            set { SetValue(ControlTypeProperty, value); }
        }

        public static readonly DependencyProperty IncludeIfProperty =
           DependencyProperty.Register("IncludeIf", typeof(string), typeof(Control), new UIPropertyMetadata());
        
        public string IncludeIf
        {
            get { return (string)GetValue(IncludeIfProperty); }
            set { SetValue(IncludeIfProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the Control class.
        /// </summary>
        public Control()
        {
            // WPF can raise Loaded more than once when a control is removed and re-added to the
            // tree, so ApplyControlState overrides should tolerate repeated calls.
            this.Loaded += new RoutedEventHandler(SOLRELIOControl_Loaded);
        }

        /// <summary>
        /// Release any resources that need to be released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release any resources that need to be released.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method, so this detaches the handler added in the constructor.
                this.Loaded -= new RoutedEventHandler(SOLRELIOControl_Loaded);
                // Device is cleared only when its ResourceProvider exists, which is the same
                // provider Initialize subscribed through.
                if (Device != null && Device.ResourceProvider != null)
                {
                    Device.ResourceProvider.LanguageChanged -= OnCultureChanged;
                    Device = null;
                }

                Definition = null;
                Controller = null;
            }
        }

        /// <summary>
        /// With the flag true, this overwrites any Definition assigned earlier; with it false, the
        /// existing Definition is kept.
        /// </summary>
        public void ControlInitialize()
        {
            if (this.ControlInitializeRequired)
            {
                Definition = CreateControlDefinition();
            }
        }

        private void SOLRELIOControl_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyControlState();
        }

        public virtual ControlDefinition CreateControlDefinition()
        {
            ControlDefinition definition = new ControlDefinition();
            definition.Name = this.ControlName;
            definition.Label = this.ControlLabel;
            return definition;
        }

        #region IControl Members

        public IDPIContainer Container { get; set; }

        public virtual void OnCultureChanged(string culture)
        {
        }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IDevice Device { get; set; }

        public bool _Enabled = false;
        public virtual bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // The backing field is written on the calling thread before marshalling.
                // Dispatcher.Invoke then blocks the caller until the UI thread has applied
                // IsEnabled.
                _Enabled = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() => { this.IsEnabled = value; }));
                }
                else
                {
                    this.IsEnabled = value;
                }
            }
        }

        public bool _Visible = false;
        public virtual bool Visible
        {
            get { return _Visible; }
            set
            {
                // false maps to Collapsed rather than Hidden, so a hidden control also gives up
                // its layout space.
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

        public virtual void SetWriteStatus(ItemResult result)
        {
        }

        public virtual void SetWriteStatus(StatusCode statusCode)
        {
        }

        public virtual void Initialize()
        {
            // Requires Device and its ResourceProvider to be set before this is called; Dispose
            // removes this subscription.
            Device.ResourceProvider.LanguageChanged += OnCultureChanged;
        }

        public virtual void Close()
        {
        }

        #endregion IControl Members

        #region IControlEx Members

        /// <summary>
        /// The style change reapplies state only when the instance is a LabelControl. Other
        /// subclasses are ignored here and get ApplyControlState only from the Loaded handler.
        /// </summary>
        public static void ControlStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LabelControl control = d as LabelControl;
            if (control != null)
            {
                control.ApplyControlState();
            }
        }

        protected virtual void ApplyControlState()
        {
        }

        #endregion

        #region IBindControl Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Raises on the calling thread with no dispatcher marshalling, and does nothing when no
        /// handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion IBindControl Members
    }
}
