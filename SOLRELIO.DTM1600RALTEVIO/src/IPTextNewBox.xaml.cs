/*
 * Edits a device data item through the IPAddress text box and keeps the item's hot, validation and
 * status state in step with the user's typing. The constructor wires keyboard, focus, mouse and
 * text-input handlers. Preview key presses mark the item hot. Key-up copies the text into the item
 * and runs the validators configured under the definition's name. Losing focus validates again and
 * commits non-empty text as the user value. Items that are not hot get an Alarm, Dynamic or Ok
 * status from their value and definition, and UI-touching setters marshal to the Dispatcher when
 * called off its thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.DTM1600RALTEVIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.EthernetIP;
using SOLRELIO.Validators;
using NLog;


namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary> Interaction logic for IPTextNewBox.xaml.</summary>
    public partial class IPTextNewBox : DataControl
    {
        #region Members

        /// <summary>
        /// The getter reads the live TextGrid state rather than the cached _Enabled. Off the UI
        /// thread the setter invokes synchronously and updates both; on the UI thread only TextGrid
        /// changes, and _Enabled catches up on the next get.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                _Enabled = TextGrid.IsEnabled;
                return _Enabled;
            }
            set
            {
                if(!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        _Enabled = TextGrid.IsEnabled = value;
                    }));
                }
                else
                {
                    TextGrid.IsEnabled = value;
                }
            }
        }

        public bool IsControlKeyDown
        {
            get;
            set;
        }

        /// <summary>
        /// Set by OnPreviewKeyDown; because it compares for equality with ModifierKeys.Shift, only
        /// Shift alone counts, so Shift+Ctrl gives false.
        /// </summary>
        private bool IsShiftKey
        {
            get;
            set;
        }
        #endregion

        #region Public Methods
        /// <summary> C'tor </summary>
        public IPTextNewBox()
        {
            
            // InitializeComponent must run first so the named XAML elements such as IPAddress
            // exist before their handlers are attached.
            InitializeComponent();
            this.Loaded += IPTextNewBox_Loaded;
            this.MouseEnter += OnMouseEnter;
            IPAddress.KeyUp += IPAddress_KeyUp;
            IPAddress.KeyDown += IPAddress_KeyDown;
            IPAddress.LostFocus += IPAddress_LostFocus;
            IPAddress.PreviewKeyDown += IPAddress_PreviewKeyDown;
            IPAddress.TextInput +=  OnTextChanged;
            
        }

        private void IPTextNewBox_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any key marks the item hot; Space on a String variable, Backspace or Delete also clears
        /// the user-changed value first. The status icon then takes the control's own Visibility,
        /// and the box turns yellow because the item is now hot.
        /// </summary>
        private void IPAddress_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (DataItem != null)
            {
                // A missing variable definition skips the String check, as in OnPreviewKeyDown.
                VariableDefinition variable = Device.GetVariableDefinition(DataItem.Name);
                if (variable != null && variable.DataType == "String" && e.Key == Key.Space)
                {
                    OnDataChanged();
                    DataItem.SetUserChangedValue(null);
                }
                else if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    OnDataChanged();
                    DataItem.SetUserChangedValue(null);
                }

                OnDataChanged();

                SetStatusVisibility(Visibility);
            }
        }

        /// <summary>
        /// When the box loses focus, hot items are validated and committed, while other items only
        /// get a status from their value.
        /// </summary>
        private void IPAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            if (DataItem == null)
            {
                _Log.Error("TextControl::OnLostFocus : DataItem Is Null");
                return;
            }
            // Clearing the previous result first means an error left from an earlier blur never
            // survives a passing check.
            DataItem.IsInvalidData = false;
            DataItem.ValidationError = string.Empty;
            DataItem.IsUserValue = true;
            if (DataItem.IsHot)
            {
                List<ValidatorDefinition> validators = Device.FDADeviceConfiguration.GetValidators(Definition.Name);
                if (validators != null && validators.Count > 0)
                {
                    foreach (ValidatorDefinition vdef in validators)
                    {
                        // A validator runs only for non-empty text whose definition has a Type;
                        // empty text instead restores a non-null device value as the user value,
                        // once for each such validator.
                        if (!string.IsNullOrEmpty(IPAddress.Text) && vdef != null && vdef.Type!=null)
                        {
                            IValidator validator = Device.GetValidator(vdef.Type);
                            if (validator != null)
                            {
                                validator.Definition = vdef;
                                // The first failing validator records the error and breaks the
                                // loop, so later validators are not consulted.
                                if (!validator.isValid(IPAddress.Text))
                                {
                                    DataItem.ValidationError = "Character does not match input mask.";
                                    DataItem.IsInvalidData = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(IPAddress.Text) && DataItem.DeviceValue!=null)
                            {
                                DataItem.SetUserValue(DataItem.DeviceValue);
                            }
                        }
                    }
                }
                // Non-empty text is committed even when a validator has just flagged it;
                // IsInvalidData carries the failure.
                if (!string.IsNullOrEmpty(IPAddress.Text))
                {
                    DataItem.SetUserValue(IPAddress.Text);
                }
            }
            else //if not hot
            {
                // Status order for an item the user has not touched: a null value gives Alarm,
                // then a dynamic definition gives Dynamic and flags the item, otherwise Ok.
                if (DataItem.Value == null)
                {
                    SetStatus(IOStatus.Alarm);
                    return;
                }
                else if (Definition.IsDynamic)
                {
                    SetStatus(IOStatus.Dynamic);
                   
                    DataItem.IsDynamicData = true;
                    return;
                }
                SetStatus(IOStatus.Ok);
            }
        }

        private void IPAddress_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Raised when data hs been changed.
        /// </summary>
        private void OnDataChanged()
        {
            // Only flags the item hot; the yellow background appears when SetStatus or
            // SetStatusVisibility next runs.
            if (DataItem != null)
            {

                DataItem.IsHot = true;

            }
        }

        /// <summary>
        /// Returns without action when no DataItem is bound.
        /// </summary>
        private void IPAddress_KeyUp(object sender, KeyEventArgs e)
        {
            // Every key release pushes the whole current text into the item and marks it hot
            // before validation.
            if (DataItem != null)
            {
                DataItem.SetUserValue(IPAddress.Text);
                DataItem.IsHot = true;
            }
            else
            {
                return;
            }
            DataItem.IsInvalidData = false;
            
            if (DataItem.IsHot)
            {
                List<ValidatorDefinition> validators = Device.FDADeviceConfiguration.GetValidators(Definition.Name);
                if (validators != null && validators.Count > 0)
                {
                    foreach (ValidatorDefinition vdef in validators)
                    {
                        if (vdef != null)
                        {
                            IValidator validator = Device.GetValidator(vdef.Type);
                            if (validator != null)
                            {
                                validator.Definition = vdef;
                                // A failure returns at once, leaving IsInvalidData true. A pass on
                                // a packedascii format validator upper-cases the box text, e.g.
                                // 'ab12' becomes 'AB12', before later validators check it.
                                if (!validator.isValid(IPAddress.Text))
                                {
                                    DataItem.ValidationError = "Character does not match input mask.";
                                    DataItem.IsInvalidData = true;
                                    return;
                                }
                                else if (vdef is FormatValidatorDefinition && !string.IsNullOrEmpty((vdef as FormatValidatorDefinition).format))
                                {
                                    if ((vdef as FormatValidatorDefinition).format == "packedascii")
                                    {
                                        IPAddress.Text = IPAddress.Text.ToUpper();
                                    }
                                }
                                DataItem.IsInvalidData = false;
                            }
                        }
                    }
                }
            }
            else //if not hot
            {
                if (DataItem.Value == null)
                {
                    SetStatus(IOStatus.Alarm);
                    return;
                }
                else if (Definition.IsDynamic)
                {
                    SetStatus(IOStatus.Dynamic);
                    DataItem.IsDynamicData = true;
                    return;
                }
                SetStatus(IOStatus.Ok);
            }

        }

        private void IPAddress_TextChanged(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Detaches the focus, key-up, preview-key, mouse and text-input handlers when disposing
        /// managed resources, then lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                IPAddress.LostFocus -= IPAddress_LostFocus;
                IPAddress.PreviewKeyDown -= IPAddress_PreviewKeyDown;
                this.MouseEnter -= OnMouseEnter;
                IPAddress.KeyUp -= IPAddress_KeyUp;
                IPAddress.TextInput -= OnTextChanged;
            }
            base.Dispose(disposable);
        }

        /// <summary>
        /// Labels are re-applied after the base class has processed the new culture.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();
        }

        /// <summary>
        /// Acts only when the event comes from the control itself. The description is a resource
        /// key, translated once for the tooltip and once for the help display.
        /// </summary>
        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Definition == null)
            {
                return;
            }
            if (sender == this && !string.IsNullOrEmpty(Definition.Description))
            {
                IPAddress.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
            }
        }

        /// <summary>
        /// Attached to IPAddress.TextInput in the constructor but only logs, so typed text reaches
        /// the item through the key handlers instead.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            _Log.Info("IPTextNewBox :: OnTextChanged : Not supported");
        }

        public static void ControlStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Snapshots the current name, label, enabled state (read live from TextGrid), visibility
        /// and IncludeIf into a new IpBoxDefinition.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            IpBoxDefinition definition = new IpBoxDefinition();
            definition.Name = ControlName;
            definition.Label = ControlLabel;
            definition.Enabled = Enabled;
            definition.Visible = Visible;

            definition.IncludeIf = IncludeIf;

            return definition;
        }

        /// <summary>
        /// Calls base.Initialize before reading Device and Definition. It then applies the
        /// definition's enabled state, style, margin and control state, and finally makes the
        /// control its own DataContext so XAML bindings resolve against its properties.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (Device != null)
            {
                StatusIcon.Initialize(Device.Package);
            }

            InitializeConverter();
            
            Enabled = Definition.Enabled;

            // The first matching definition type wins; a definition matching none of the three
            // checks gets the Standard style.
            if (Definition is WaveTextDefinition)
            {
                ControlType = SOLRELIO.Controls.ControlStyle.Wave;
            }
            else if (Definition is LineTextDefinition)
            {
                ControlType = SOLRELIO.Controls.ControlStyle.Line;
            }
            else if (Definition is TextDefinition)
            {
                ControlType = SOLRELIO.Controls.ControlStyle.TextOnly;
            }
            else
            {
                ControlType = SOLRELIO.Controls.ControlStyle.Standard;
            }

            if (!string.IsNullOrEmpty(Definition.Background))
            {
                System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
                System.Windows.Media.Brush brush = (System.Windows.Media.Brush)converter.ConvertFrom(Definition.Background);
            }
            if (!string.IsNullOrEmpty(Definition.Margin))
            {
                // Expects four comma-separated numbers in Thickness order left, top, right,
                // bottom; e.g. '5,0,5,10' gives 5 left and right, 0 top and 10 bottom, and fewer
                // than four parts throw.
                string[] th = Definition.Margin.Split(new char[] { ',' });
                Margin = new System.Windows.Thickness(Convert.ToDouble(th[0]), Convert.ToDouble(th[1]), Convert.ToDouble(th[2]), Convert.ToDouble(th[3]));
            }


            ApplyControlState();

            DataContext = this;
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Base status handling runs first; the box is yellow while the item is hot and white
        /// otherwise, and the icon mirrors the status.
        /// </summary>
        public override void SetStatus(SOLRELIO.Core.IOStatus status)
        {
            base.SetStatus(status);
            IPAddress.Background = DataItem.IsHot ? Brushes.Yellow : Brushes.White;
            StatusIcon.SetStatus(status);
        }

        private delegate void SetStatusVisibilityDelegate(System.Windows.Visibility visibility);

        /// <summary>
        /// Off the UI thread it re-invokes itself synchronously through the Dispatcher, so the body
        /// only ever runs on the UI thread.
        /// </summary>
        public void SetStatusVisibility(System.Windows.Visibility visibility)
        {
            if (Dispatcher.CheckAccess())
            {
                StatusIcon.Visibility = visibility;
                IPAddress.Background = DataItem.IsHot ? Brushes.Yellow : Brushes.White;
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStatusVisibilityDelegate(SetStatusVisibility), visibility);
            }
        }

        private delegate void SetEnableOrDisableDelegate(bool enabled);

        /// <summary>
        /// Shows enabled as white and disabled as a fixed off-white brush, marshalling to the UI
        /// thread like SetStatusVisibility; it only recolors IPAddress and leaves IsEnabled
        /// untouched.
        /// </summary>
        public void EnableDiableControl(bool enabled)
        {
            if (Dispatcher.CheckAccess())
            {
                IPAddress.Background = enabled == true ? Brushes.White : new BrushConverter().ConvertFromString("#F9F9F9") as SolidColorBrush;
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetEnableOrDisableDelegate(EnableDiableControl), enabled);
            }

        }
        #endregion

        /// <summary>
        /// Works on WinForms preview key arguments. It records Shift, applies the same
        /// hot-and-clear rules as IPAddress_PreviewKeyDown, and sets IsInputKey so the key is
        /// handled as ordinary input rather than a navigation or command key.
        /// </summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            IsShiftKey = Keyboard.Modifiers == ModifierKeys.Shift;
            if (DataItem == null)
            {
                return;
            }
            VariableDefinition variable = Device.GetVariableDefinition(DataItem.Name);
            if (variable == null)
            {
                return;
            }
            if (variable.DataType == "String" && e.KeyCode == System.Windows.Forms.Keys.Space)
            {
                OnDataChanged();
                DataItem.SetUserChangedValue(null);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Back || e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                OnDataChanged();
                DataItem.SetUserChangedValue(null);
            }
            else if (variable.DataType != "String" && e.KeyCode == System.Windows.Forms.Keys.Space)
            {
                e.IsInputKey = true;
            }

            List<ValidatorDefinition> validators = Device.FDADeviceConfiguration.GetValidators(Definition.Name);
            if (validators != null && validators.Count > 0)
            {
                foreach (ValidatorDefinition vdef in validators)
                {
                    // For a packedascii format validator, the tilde key, or Shift with the open
                    // bracket, close bracket or pipe key, is accepted as input and ends the check;
                    // non-String variables also accept Space.
                    bool isSpecialKey = e.KeyCode == System.Windows.Forms.Keys.Oemtilde
                        || (IsShiftKey && e.KeyCode == System.Windows.Forms.Keys.OemOpenBrackets)
                        || (IsShiftKey && e.KeyCode == System.Windows.Forms.Keys.OemCloseBrackets)
                        || (IsShiftKey && e.KeyCode == System.Windows.Forms.Keys.OemPipe);
                    if (isSpecialKey && vdef is FormatValidatorDefinition && (vdef as FormatValidatorDefinition).format == "packedascii")
                    {
                        e.IsInputKey = true;
                        return;
                    }
                    if (variable.DataType != null && e.KeyCode == System.Windows.Forms.Keys.Space && variable.DataType != "String")
                    {
                        e.IsInputKey = true;
                        return;
                    }
                }
            }
        }

        public bool IsValidIP(String addr)
        {
            Regex r = new Regex(@"\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b");

            bool res = false;
            if (addr == "")
                res = false;
            else
                res = r.IsMatch(addr);

            return res;
        }


        private void IPAddress_TextInput(object sender, TextCompositionEventArgs e)
        {
            _Log.Info("IPTextNewBox :: IPAddress_TextInput : Not supported");
        }

        /// <summary>
        /// Re-reads the item from Controller by name instead of using the bound DataItem, copies
        /// its non-empty Text into the box, and reports Ok once the item has a value; empty Text
        /// leaves the box unchanged.
        /// </summary>
        private void myTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataItem dataItem = Controller.GetItem(DataItem.Name);

            if (dataItem != null)
            {
                if (!string.IsNullOrEmpty(dataItem.Text))
                {
                    IPAddress.Text = dataItem.Text;
                }
                if (dataItem.Value != null)
                {
                    SetStatus(IOStatus.Ok);
                }
            }
        }
    }
}
