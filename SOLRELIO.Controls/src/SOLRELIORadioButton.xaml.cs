/*
 * Presents one radio-button choice bound to a data item obtained from the widget controller, with
 * a text label, an optional image and a status icon. Initialize has to run before the setters that
 * touch DataItem. It fetches the item, applies visibility, enablement, margins and grouping from
 * the definition, and subscribes to value and language changes. Clicks on the button, its label
 * text or its image flow through OnDataChanged. That method writes the checked state back into the
 * item and marks it dirty when a non-default choice is picked without auto-write. The public Set
 * and Is methods marshal themselves onto the dispatcher thread, so they can be called from any
 * thread.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for SOLRELIORadioButton.xaml
    /// </summary>
    public partial class SOLRELIORadioButton : DataControl
    {
        public SOLRELIO.UI.IDPIContainer Container { get; set; }

        /// <summary>
        /// Backing value for Enabled. It starts true, and the setter keeps it in step with the WPF
        /// IsEnabled property.
        /// </summary>
        private bool _IsControlEnabled = true;
        /// <summary>
        /// Backing store for SelectedRadioButton. It is read and written only through that property
        /// here.
        /// </summary>
        private string _SelectedRadioBUttton = string.Empty;

        public SOLRELIORadioButton()
        {
            InitializeComponent();
            // Hovering the button or its text shows the definition's localized description and
            // label in the controller's help areas.
            radiobutton.PreviewMouseMove += new MouseEventHandler(radiobutton_PreviewMouseMove);
            // WPF raises Checked and Unchecked for clicks and for code that sets IsChecked, so
            // every real state change reaches OnDataChanged.
            radiobutton.Checked += new RoutedEventHandler(SOLRELIORadioButton_Checked);
            radiobutton.Unchecked += new RoutedEventHandler(SOLRELIORadioButton_Unchecked);

            // Pressing on the label text checks the button, so the text works as part of the hit
            // area.
            txtblock.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(txtblock_PreviewMouseLeftButtonDown);
            txtblock.PreviewMouseMove += new MouseEventHandler(txtblock_PreviewMouseMove);
        }

        /// <summary>
        /// Runs on every mouse move over the text, so the help text is refreshed for as long as the
        /// pointer hovers.
        /// </summary>
        private void txtblock_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
            Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
        }

        private void radiobutton_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
            Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
        }

        protected override void Dispose(bool disposable)
        {
            // Handlers are detached only on explicit disposal. Removing with a new delegate works
            // because delegate equality compares the target and the method.
            if (disposable)
            {
                radiobutton.PreviewMouseMove -= new MouseEventHandler(radiobutton_PreviewMouseMove);
                radiobutton.Checked -= new RoutedEventHandler(SOLRELIORadioButton_Checked);
                radiobutton.Unchecked -= new RoutedEventHandler(SOLRELIORadioButton_Unchecked);

                txtblock.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(txtblock_PreviewMouseLeftButtonDown);
                txtblock.PreviewMouseMove -= new MouseEventHandler(txtblock_PreviewMouseMove);
            }

            base.Dispose(disposable);
        }


        private void txtblock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A disabled button is not checked from the label, but the tooltip below is still set.
            if (radiobutton.IsEnabled)
            {
                radiobutton.IsChecked = true;
 
            }

            // The tooltip is replaced only when the definition has a description; otherwise any
            // earlier tooltip stays.
            if (!string.IsNullOrEmpty(Definition.Description))
            {
                ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            } 
        }

        private void SOLRELIORadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        private void SOLRELIORadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// Keeps the flag and WPF IsEnabled together. From a background thread the change is
        /// marshalled with a blocking Dispatcher.Invoke. Disabling also refreshes the tooltip,
        /// while enabling leaves the current tooltip in place.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return _IsControlEnabled;
            }
            set
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(delegate()
                    {
                        _IsControlEnabled = value;
                        this.IsEnabled = value;

                        if (!Enabled)
                        {
                            SetToolTip();
                        }
                    });
                }
                else
                {
                    _IsControlEnabled = value;
                    this.IsEnabled = value;

                    if (!Enabled)
                    {
                        SetToolTip();
                    }
                }
            }
        }

        public DataItem DataItem { get; set; }

        private delegate void SetTextDelegate(string value);
        /// <summary>
        /// A call from another thread re-enters this method through the dispatcher, so the text is
        /// always set on the UI thread; Invoke blocks the caller until that is done.
        /// </summary>
        public void SetText(string value)
        {
            if (this.Dispatcher.CheckAccess())         // CheckAccess returns true if you're on the dispatcher thread
            {
                txtblock.Text = value;
            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextDelegate(SetText), value);
        }

        private delegate void SetSOLRELIORadioButtonCheckedDelegate(bool value);
        /// <summary>
        /// Sets the button, then mirrors the value into DataItem.Checked and DataItem.Value. The
        /// Checked event already runs OnDataChanged when the state changes. The explicit call for
        /// true also covers a button that was already checked, where no event fires.
        /// </summary>
        public void SetSOLRELIORadioButtonChecked(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                radiobutton.IsChecked = value;

                DataItem.Checked = value;
                DataItem.Value = value;

                if (value)
                {
                    OnDataChanged();
                }

            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetSOLRELIORadioButtonCheckedDelegate(SetSOLRELIORadioButtonChecked), value);
        }

        private delegate void SetDataItemCheckedDelegate(bool value);
        /// <summary>
        /// Records the choice as the definition's default before doing anything else. Because
        /// IsDefault is set first, every OnDataChanged run takes the non-dirty path and leaves the
        /// item normal. This covers the explicit run and the one Checked raises when the button
        /// changes.
        /// </summary>
        public void SetDataItemChecked(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {

                if (value)
                {
                   
                    Definition.IsDefault = true;
                   
                    OnDataChanged();
                }
                else
                {
                    Definition.IsDefault = false;
                   
                }
                radiobutton.IsChecked = value;

                DataItem.Checked = value;
                DataItem.Value = value;


            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetDataItemCheckedDelegate(SetDataItemChecked), value);
        }

        private delegate void SetRadioButtonCheckedDelegate(bool value);
        /// <summary>
        /// Like SetDataItemChecked but without an explicit OnDataChanged call. Only the Checked or
        /// Unchecked event from a real change of IsChecked reaches it, and with IsDefault already
        /// matching the value it takes the normal path.
        /// </summary>
        public void RadioButtonChecked(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (value)
                {
                    Definition.IsDefault = true;
                    radiobutton.IsChecked = true;
                }
                else
                {
                    Definition.IsDefault = false;
                    radiobutton.IsChecked = false;
                }
                 
                DataItem.Checked = value;
                DataItem.Value = value;
            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetRadioButtonCheckedDelegate(RadioButtonChecked), value);
        }

        private delegate bool SetDataItemIsCheckedDelegate();
        /// <summary>
        /// Reads the state on the UI thread; the delegate result comes back boxed and is unboxed by
        /// the cast. IsChecked.Value throws if the button is in the null (indeterminate) state.
        /// </summary>
        public bool IsChecked()
        {
            if (this.Dispatcher.CheckAccess())
            {
                return radiobutton.IsChecked.Value;
            }
            else
                return (bool)this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetDataItemIsCheckedDelegate(IsChecked));

        }

        private delegate void SetDataItemEnabledDelegate(bool value);
        /// <summary>
        /// Enables or disables the button, text and DataItem together. Disabled text turns grey,
        /// and the status icon is Hidden, so it still takes up its layout space.
        /// </summary>
        public void SetDataItemEnabled(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                radiobutton.IsEnabled = value;
                DataItem.Enabled = value;
                txtblock.IsEnabled = value;

                if (!value)
                {
                    txtblock.Foreground = (Brush)(new BrushConverter().ConvertFromString("#525252") as SolidColorBrush);
                }
                else
                {
                    txtblock.Foreground = (Brush)(new BrushConverter().ConvertFromString("#000000") as SolidColorBrush);
                }

                StatusIcon.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetDataItemEnabledDelegate(SetDataItemEnabled), value);
        }

        public bool DefaultValue { get; set; }
        public string SelectedRadioButton
        {
            get
            {
                return _SelectedRadioBUttton;
            }
            set
            {
                _SelectedRadioBUttton = value;
            }
        }

        
        private delegate void SetBackgroundemptyDelegate();
        /// <summary>
        /// Clears the highlight that OnDataChanged sets for a dirty choice, which is the yellow
        /// text background and dirty icon. DataItem and its IsHot flag are not touched.
        /// </summary>
        public void SetBackgroundempty()
        {
            if (this.Dispatcher.CheckAccess())
            {
                txtblock.Background = null;
                StatusIcon.SetStatus(IOStatus.Normal);
            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetBackgroundemptyDelegate(SetBackgroundempty));
        }

        private delegate void SetToolTipDelegate();
        /// <summary>
        /// Sets a tooltip only when the definition is a RadioButtonDefinition with non-blank
        /// ToolTip text, and the text shown is the localized Description. In every other case the
        /// existing tooltip is left as it is.
        /// </summary>
        public void SetToolTip()
        {
             
            if (this.Dispatcher.CheckAccess())
            {
                if (Definition != null)
                {
                    RadioButtonDefinition def = Definition as RadioButtonDefinition;
                    if (def != null)
                    {
                        if (def.ToolTip != null)
                        {
                            if (!string.IsNullOrWhiteSpace(def.ToolTip.ToString()))
                            {
                                radiobutton.ToolTip = Device.ResourceProvider.GetString(def.Description);
                            }
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetToolTipDelegate(SetToolTip));
            }             
        }

        /// <summary>
        /// Initialize subscribes this to the device's LanguageChanged. Only the label text is
        /// refreshed here, and the button Content keeps the string set in Initialize.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// Applies the definition in a fixed order: visibility and label, the image, name, content
        /// and default check, width, group and margin, then enablement. Feature gating comes last,
        /// so it overrides the enabled state set just before it.
        /// </summary>
        public override void Initialize()
        {
            DataItem = Controller.GetOrCreateBindableDataItem(Definition.DataItem);

            // With no data item, nothing else is applied: no label, grouping or subscriptions.
            if (DataItem == null)
                return;

            // Markup bindings resolve against the data item rather than this control.
            this.DataContext = DataItem;

            RadioButtonDefinition def = Definition as RadioButtonDefinition;

            // Only image radio buttons evaluate IncludeIf to decide Visible here; plain ones keep
            // whatever Visible the definition already holds.
            if (Definition.IsImageRadioButton)
            {
                //Note: Added to Control the Radio button whether visible or not
                if (!string.IsNullOrWhiteSpace(Definition.IncludeIf))
                {
                    if (!Device.IsFeatureSetMatch(Definition.IncludeIf))
                    {
                        Definition.Visible = false;
                    }
                    else
                    {
                        Definition.Visible = true;
                    }
                }
                // An empty label collapses the text completely, whatever Visible says.
                if (string.IsNullOrWhiteSpace(Definition.Label))
                {
                    txtblock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
                    txtblock.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
                }

                if (def != null && !string.IsNullOrWhiteSpace(def.ImageSource))
                {
                    image.Visibility = Visibility.Visible;
                    image.Source = GetImageSource(def.ImageSource);
                    image.Height = def.Height;
                    // The width is fixed at 200, while the height comes from the definition.
                    image.Width = 200;

                    if (!string.IsNullOrWhiteSpace(def.ImageMargin))
                    {
                        // Margins are comma-separated left, top, right and bottom values, and
                        // empty entries are dropped. For example, "5,,0,5,10" becomes
                        // Thickness(5,0,5,10). Fewer than four numbers throw
                        // IndexOutOfRangeException, and non-numeric text throws FormatException.
                        string[] m = def.ImageMargin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        stkPanelRadioButton.Margin = new Thickness(Convert.ToDouble(m[0]), Convert.ToDouble(m[1]), Convert.ToDouble(m[2]), Convert.ToDouble(m[3]));
                    }

                    if (!string.IsNullOrWhiteSpace(def.RadiobuttonMargin))
                    {
                        string[] m = def.RadiobuttonMargin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // The button and its status icon get the same margin, so they sit at the
                        // same offset.
                        radiobutton.Margin = new Thickness(Convert.ToDouble(m[0]), Convert.ToDouble(m[1]), Convert.ToDouble(m[2]), Convert.ToDouble(m[3]));
                        StatusIcon.Margin = new Thickness(Convert.ToDouble(m[0]), Convert.ToDouble(m[1]), Convert.ToDouble(m[2]), Convert.ToDouble(m[3]));
                    }
                }
                else
                {
                    image.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
                txtblock.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            }


            radiobutton.Name = Definition.Name;
            radiobutton.Content = Device.ResourceProvider.GetString(Definition.Label);

            // The button is checked only for the default, and this raises Checked. Since DataItem
            // is already set, OnDataChanged runs during initialization and takes the normal path.
            if (Definition.IsDefault)
            {
                radiobutton.IsChecked = true;
            }

            // A width of -1 leaves the width to layout.
            if (Definition.Width != -1)
            {
                this.Width = Definition.Width;
            }

            // WPF radio buttons that share a GroupName are mutually exclusive. Checking one
            // unchecks the others, and this raises their Unchecked handlers and OnDataChanged.
            radiobutton.GroupName = def.GroupName;

            if (!string.IsNullOrWhiteSpace(def.Margin))
            {
                string[] m = def.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                this.Margin = new Thickness(Convert.ToDouble(m[0]), Convert.ToDouble(m[1]), Convert.ToDouble(m[2]), Convert.ToDouble(m[3]));
            }

            // From here on, changes to DataItem.Value made elsewhere drive the button through
            // DataItem_PropertyChanged.
            DataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataItem_PropertyChanged);

            //Note: Added to update the Radio button and its status icon visibility.
            radiobutton.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            StatusIcon.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;

            // The definition's flag goes straight to IsEnabled; the Enabled property and its
            // backing field are not changed here.
            this.IsEnabled = Definition.Enabled;
            radiobutton.IsEnabled = Definition.Enabled;
            txtblock.IsEnabled = Definition.Enabled;

            if (!Definition.Enabled)
            {
                txtblock.Foreground = (Brush)(new BrushConverter().ConvertFromString("#525252") as SolidColorBrush);

                if (def != null)
                {
                    if (def.ToolTip != null)
                    {
                        if (!string.IsNullOrWhiteSpace(def.ToolTip))
                        {
                            this.ToolTip = Device.ResourceProvider.GetString(def.ToolTip);
                        }
                    }
                }
            }
            // A feature-set mismatch disables the control whatever Definition.Enabled says. The
            // icon is collapsed when not visible, shown when the definition is enabled, and hidden
            // otherwise.
            if (!string.IsNullOrWhiteSpace(Definition.IncludeIf) && !Device.IsFeatureSetMatch(Definition.IncludeIf))
            {
                this.IsEnabled = false;
                radiobutton.IsEnabled = false;
                txtblock.IsEnabled = false;
                StatusIcon.Visibility = !Definition.Visible ? Visibility.Collapsed : (Definition.Enabled ? Visibility.Visible : Visibility.Hidden);
                if (def != null)
                {
                    if (def.ToolTip != null)
                    {
                        if (!string.IsNullOrWhiteSpace(def.ToolTip))
                        {
                            this.ToolTip = Device.ResourceProvider.GetString(def.ToolTip);
                        }
                    }
                }
            }

            // Every control that gets this far starts with a normal status icon.
            StatusIcon.SetStatus(IOStatus.Normal);
            Device.ResourceProvider.LanguageChanged += new SOLRELIO.Localization.LanguageChangedDelegate(OnCultureChanged);
        }

        void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes are handled, and a null value leaves the button as it is. The
            // value goes through Convert.ToBoolean, so an int 1 gives true and the string "False"
            // gives false.
            if (e.PropertyName == "Value")
            {
                if (DataItem.Value != null)
                {
                    DataItem.Checked = Convert.ToBoolean(DataItem.Value);
                    // Changing IsChecked here raises Checked or Unchecked, so OnDataChanged runs
                    // and writes the state back through SetUserValue.
                    if (this.Dispatcher.CheckAccess())
                    {
                      radiobutton.IsChecked = DataItem.Checked;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(delegate()
                        {
                            radiobutton.IsChecked = DataItem.Checked;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the button's state into DataItem. Without AutoWrite, checking a button that is
        /// not the default marks the item hot, sets a yellow label background and a dirty icon
        /// (hidden if the definition is disabled), then returns early. Every other case writes the
        /// state and resets the item to normal, including unchecking and AutoWrite. Example: with
        /// AutoWrite false and IsDefault false, checking gives dirty; with IsDefault true it gives
        /// normal.
        /// </summary>
        private void OnDataChanged()
        {
            if (DataItem != null)
            {
                RadioButtonDefinition def = Definition as RadioButtonDefinition;
                if (!def.AutoWrite)
                {
                    if (radiobutton.IsChecked == true && !Definition.IsDefault)
                    {
                        DataItem.IsHot = true;
                        txtblock.Background = new SolidColorBrush(Colors.Yellow);


                        if (Definition.Enabled)
                        {
                            StatusIcon.SetStatus(IOStatus.Dirty);
                        }
                        else
                        {
                            StatusIcon.Visibility = Visibility.Hidden;
                        }
                      
                        DataItem.SetUserValue(radiobutton.IsChecked.Value);
                        DataItem.Checked = radiobutton.IsChecked.Value;

                        return;
                    }
                }

                DataItem.SetUserValue(radiobutton.IsChecked.Value);
                DataItem.Checked = radiobutton.IsChecked.Value;

                DataItem.IsHot = false;
                txtblock.Background = null;
                StatusIcon.SetStatus(IOStatus.Normal);
            }
        }

        private delegate void SetSetStatusIconDelegate(SOLRELIO.Core.IOStatus status);
        public void SetStatusIcon(SOLRELIO.Core.IOStatus status)
        {
            if (this.Dispatcher.CheckAccess())
            {
                StatusIcon.SetStatus(status);
            }
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetSetStatusIconDelegate(SetStatusIcon), status);
        }

        /// <summary>
        /// Clicking the image checks the button through SetSOLRELIORadioButtonChecked, which also
        /// updates DataItem and runs OnDataChanged.
        /// </summary>
        private void image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetSOLRELIORadioButtonChecked(true);
        }

        /// <summary>
        /// The path is parsed as a relative URI, so an absolute path string fails with
        /// UriFormatException.
        /// </summary>
        private ImageSource GetImageSource(string imageSource)
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imageSource, UriKind.Relative);
            image.EndInit();
            return image;
        }
    }
}
