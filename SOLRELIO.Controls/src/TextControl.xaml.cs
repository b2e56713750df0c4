/*
 * Code-behind for a WPF data-entry text box. It marks its data item as hot when the user edits it,
 * and it filters keystrokes by the variable's data type and by the format validators configured
 * for the control. It also lays out its label, status icon, text box and unit label in one of four
 * grid styles. Initialize turns the definition's runtime type into a ControlStyle and then calls
 * ApplyControlState, and CreateControlDefinition maps a style back to a definition. Preview key
 * and text-input handlers can cancel a character; OnTextChanged and OnLostFocus run the device's
 * validators on the whole text once DataItem.IsHot is set, and before that they only mirror the
 * item's value in the status icon.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Windows;
using System.Text.RegularExpressions;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Validators;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for TextControl.xaml
    /// </summary>
    public partial class TextControl : DataControl
    {        
        #region D E L E G A T E S
        delegate void SetUnitmarginDelegate(string Margin); 
        /// <summary>
        /// Signature used by SetStatusVisibility to call itself again on the UI thread.
        /// </summary>
        private delegate void SetStatusVisibilityDelegate(System.Windows.Visibility visibility);
        #endregion

        #region F I E L D S 

        /// <summary>
        /// Holds the last value given to MaxLength; limits written straight to Text.MaxLength, as
        /// in SetWaveStyle, are not reflected here.
        /// </summary>
        private int _MaxLength;

        #endregion

        #region P R O P E R T I E S

        /// <summary>
        /// True only when Shift is the sole modifier held; OnPreviewKeyDown refreshes it on each
        /// key so the brace and pipe checks can tell Shift+[ from [.
        /// </summary>
        private bool IsShiftKey { get; set; }
                
        public override bool Enabled
        {
            get
            {
                return TextGrid.IsEnabled;
            }
            set
            {
                // WPF elements may only be changed on their own thread, so a set from another
                // thread runs synchronously through Dispatcher.Invoke.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(
                        (System.Action)(() =>
                        {
                            TextGrid.IsEnabled = (bool)value;
                        }));
                }
                else
                {
                    TextGrid.IsEnabled = (bool)value;
                }
            }
        }
       
        public int MaxLength
        {
            get
            {
                return _MaxLength;
            }
            set
            {
                _MaxLength = value;
                Text.MaxLength = value;
            }
        }

        /// <summary>
        /// Set by OnKeyDown: true only when the most recent key pressed was Ctrl itself, and
        /// cleared by any other key.
        /// </summary>
        public bool IsControlKeyDown { get; set; }

        #endregion

        #region  C O N S T R U C T O R 

        /// <summary>
        /// Every handler attached here is detached in Dispose; keep both lists in step when adding
        /// one.
        /// </summary>
        public TextControl() : base()
        {           
            this.InitializeComponent();
            this.MouseEnter += OnMouseEnter;
            Text.KeyUp += OnKeyUp;
            Text.KeyDown += OnKeyDown;
            Text.PreviewTextInput += OnPreviewTextInput;
            Text.PreviewMouseDown += OnPreviewMouseDown;
            Text.TextChanged += OnTextChanged;
            Text.LostFocus += OnLostFocus;
            Text.PreviewKeyDown += OnPreviewKeyDown;
        }
        #endregion

        #region I D I S P O S A B L E   I N T E R F A C E   I M P L E M E N T A T I O N 

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                Text.LostFocus -= OnLostFocus;
                Text.PreviewKeyDown -= OnPreviewKeyDown;
                this.MouseEnter -= OnMouseEnter;
                Text.KeyUp -= OnKeyUp;
                Text.KeyDown -= OnKeyDown;
                Text.PreviewTextInput -= OnPreviewTextInput;
                Text.PreviewMouseDown -= OnPreviewMouseDown;
                Text.TextChanged -= OnTextChanged;
                // Clears the Text binding so the text box no longer updates from or writes to its
                // source.
                BindingOperations.ClearBinding(Text, TextBox.TextProperty);                
            }
            base.Dispose(disposable);
        }

        #endregion

        #region E V E N T S       
        public override void OnCultureChanged(string culture)
        {
            // Base work runs first, then ApplyLabels refreshes the displayed labels for the new
            // culture.
            base.OnCultureChanged(culture);
            this.ApplyLabels();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Without a definition there is no description key to look up.
            if (Definition == null) return;
            if (sender == this && !string.IsNullOrEmpty(Definition.Description))
            {
                // The description is a resource key; its localized text becomes the tooltip and is
                // also sent to the controller's help display.
                Text.ToolTip = this.Controller.ResourceProvider.GetString(Definition.Description);
                Controller.ShowControlHelp(this.Controller.ResourceProvider.GetString(Definition.Description));
            }
        }
        /// <summary>
        /// Used to catch CTRL-V key up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            var textControl = sender as TextBox;
            if (!textControl.IsReadOnly)
            {
                if (Key.V == e.Key && this.IsControlKeyDown)
                {
                    this.OnDataChanged();
                }

                // Cut counts as an edit only when Ctrl is the sole modifier held.
                if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    this.OnDataChanged();
                } 

                // Deletions produce no text input, so the key events are where they mark the item
                // hot.
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    this.OnDataChanged(); 
                }
                
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any key other than Ctrl clears the flag, so it tracks the last key pressed rather
            // than whether Ctrl is held.
            if (Key.LeftCtrl == e.Key || Key.RightCtrl == e.Key)
            {
                this.IsControlKeyDown = true;
            }
            else
            {
                this.IsControlKeyDown = false;
            }

            if (this.IsControlKeyDown && Key.V == e.Key)
            {
               this.OnDataChanged();
            }

            if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.OnDataChanged();
            }

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                this.OnDataChanged();
            }

            var t = (TextBox)sender;
            if(t != null)
            {
                // Keys on a read-only or disabled box are marked handled, so later handlers of the
                // event ignore them.
                if (t.IsReadOnly || !t.IsEnabled)
                {
                    e.Handled = true;
                }
            }
        }
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textControl = sender as TextBox;
            if (!textControl.IsReadOnly)
            {                    
                // ValidateControlInput returns true to reject, so a true result cancels the
                // character before it reaches the box; only accepted characters mark the item hot,
                // and a read-only box is left alone.
                e.Handled = ValidateControlInput(e.Text);
                if (e.Handled)
                    return;
                OnDataChanged();
            }
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount above 2 means a triple click, which selects the whole text and focuses
            // the box.
            if (e.ClickCount > 2)
            {
                Text.SelectAll();
                Text.Focus();
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The invalid flag is reset on every change, hot or not, and set again below only when
            // a validator fails.
            DataItem.IsInvalidData = false;            

            if (DataItem.IsHot)
            {
                bool isValidInput = true;
                var ctr = sender as TextBox;

                this.DataItem.ValidationError = string.Empty;
                
                // Once the value has been edited, the icon switches to Unlocked through SetStatus,
                // which also updates the base state.
                this.SetStatus(IOStatus.Unlocked);
                string type = Definition.DataType;

                // Validators are looked up by the definition name, and the device resolves each
                // type name to an instance; a null instance is skipped.
                var validatorsDefinition = this.Device.FDADeviceConfiguration.GetValidators(Definition.Name);
                if (validatorsDefinition != null && validatorsDefinition.Count > 0)
                {
                    IValidator validator;
                    foreach (var validatorDefinition in validatorsDefinition)
                    {
                        validator = this.Device.GetValidator(validatorDefinition.Type);
                        if (validator != null)
                        {                            
                            validator.Definition = validatorDefinition;
                            // Each validator sees the whole current text; the first failure
                            // records the message and stops the loop with isValidInput false.
                            isValidInput = validator.isValid(ctr.Text);

                            if (!isValidInput)
                            {
                                this.DataItem.ValidationError = "Character does not match input mask.";
                                DataItem.IsInvalidData = true;
                                break; 
                            }
                            else
                            {
                                if (validatorDefinition is FormatValidatorDefinition && !string.IsNullOrEmpty((validatorDefinition as FormatValidatorDefinition).format))
                                {
                                    // For packedascii the text is uppercased and the caret moved
                                    // to the end, because replacing Text resets it; when the case
                                    // changes, the assignment raises TextChanged again and this
                                    // handler runs on the uppercased text.
                                    if ((validatorDefinition as FormatValidatorDefinition).format == "packedascii")
                                    {
                                        Text.Text = Text.Text.ToUpper();
                                        Text.CaretIndex = Text.Text.Length;
                                    }
                                }
                                DataItem.IsInvalidData = false;
                            }
                        }
                    }
                }

                // Handling TextChanged does not undo the edit; it only stops the event from
                // bubbling further, and the rejected text stays in the box with IsInvalidData set.
                e.Handled = !isValidInput;
            }
            else
            {
                // Before any edit the icon mirrors the data item: a null value gives None, a
                // dynamic definition gives Forced and marks the data as dynamic, and anything else
                // gives Normal.
                if (DataItem.Value == null)
                {

                    StatusIcon.SetStatus(IOStatus.None);
                }
                else
                {
                    if (this.Definition.IsDynamic)
                    {
                        StatusIcon.SetStatus(IOStatus.Forced);
                        this.DataItem.IsDynamicData = true;
                    }
                    else
                    {
                        this.StatusIcon.SetStatus(IOStatus.Normal);
                    }
                } 
            }
        }

        private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ApplicationCommands.Paste == e.Command)
            {
                e.Handled = true;
            }
        } 
        
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
             // Flags are cleared first so an earlier failure does not outlive the focus change;
             // only a failing validator sets them again.
             DataItem.IsInvalidData = false;
             DataItem.ValidationError = string.Empty;
            bool isValidInput = true;
            if (DataItem.IsHot)
            {
                var validatorsDefinition = this.Device.FDADeviceConfiguration.GetValidators(Definition.Name);
                if (validatorsDefinition != null && validatorsDefinition.Count > 0)
                {
                    string format;
                    IValidator validator;
                    foreach (var validatorDefinition in validatorsDefinition)
                    {
                        // Blank or whitespace-only text skips every validator, so an emptied field
                        // leaves focus marked valid.
                        if (!string.IsNullOrEmpty(Text.Text) && !(string.IsNullOrWhiteSpace(Text.Text)))
                        {
                            if (validatorDefinition != null && validatorDefinition.Type != null)
                            {
                                // The number format comes from the data item's definition, not
                                // from the validator.
                                format = this.DataItem.Definition.FormatString;
                                validator = this.Device.GetValidator(validatorDefinition.Type);
                                if (validator != null)
                                {
                                    validator.Definition = validatorDefinition;
                                    isValidInput = validator.isValid(Text.Text);
                                    if (!isValidInput)
                                    {
                                        this.DataItem.ValidationError = "Character does not match input mask.";
                                        DataItem.IsInvalidData = true;
                                        break;
                                    }
                                    else if (validatorDefinition.Type.Contains("FloatFormatValidator"))
                                    {
                                        Text.Text = String.Format("{0:" + format + "}", Convert.ToDouble(Text.Text));
                                    }
                                }
                            } 
                        }
                    }
                }                
            }
            else
            {
                // Same status mapping as OnTextChanged uses for an unedited item.
                if (DataItem.Value == null)
                {
                    StatusIcon.SetStatus(IOStatus.None);
                }
                else
                {
                    if (this.Definition.IsDynamic)
                    {
                        StatusIcon.SetStatus(IOStatus.Forced);
                        this.DataItem.IsDynamicData = true;
                    }
                    else
                    {
                        this.StatusIcon.SetStatus(IOStatus.Normal);
                    }                    
                }
            }
            
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The preview event runs before KeyDown and text input, so handling it here keeps the
            // key from reaching the box at all.
            IsShiftKey = (Keyboard.Modifiers == ModifierKeys.Shift);

            if (this.DataItem == null)
            {
                return;
            }
            // The data type comes from the device's variable definition for the data item, while
            // validators are keyed by the control definition's name.
            var datadef = this.Device.GetVariableDefinition(DataItem.Name);

            var validatorsDefinition = this.Device.FDADeviceConfiguration.GetValidators(Definition.Name);
            if (validatorsDefinition != null && validatorsDefinition.Count > 0)
            {
                foreach (var validatorDefinition in validatorsDefinition)
                {
                    // For packedascii, the OEM keys that give ~, {, } and | on a US layout are
                    // blocked; the first of them is blocked with or without Shift.
                    if ((Key.Oem3 == e.Key) ||
                        (IsShiftKey && (Key.Oem4 == e.Key)) ||
                        (IsShiftKey && (Key.Oem6 == e.Key)) ||
                        (IsShiftKey && (Key.Oem5 == e.Key))) // ~{}|
                    {
                        if (validatorDefinition is FormatValidatorDefinition)
                        {
                            if ((validatorDefinition as FormatValidatorDefinition).format == "packedascii")
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }

                    // Space is refused for any known type other than String; the check sits inside
                    // the loop, so it applies only when at least one validator is configured.
                    if ((datadef != null) && (datadef.DataType != null))
                    {
                        if ((Key.Space == e.Key) && (datadef.DataType != "String"))
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        #region M E T H O D S        

        #region L A Y O U T 

        /// <summary>
        /// Throws NullReferenceException for any other style that has no case here, because control
        /// stays null. TextUnit gets a plain ControlDefinition, which Initialize maps back to TextUnit.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition control = null;
            switch (ControlType)
            {
                case ControlStyle.Line:
                    control = new LineTextDefinition();
                    break;
                case ControlStyle.Wave:
                    control = new WaveTextDefinition();
                    break;
                case ControlStyle.Plain:
                    control = new TextDefinition();
                    break;
                case ControlStyle.TextUnit:
                    control = new ControlDefinition();
                    break;
            }             

            // The shared properties are copied from the control's current state, and Enabled reads
            // TextGrid.
            control.Name = ControlName;
            control.Label = ControlLabel;
            control.Enabled = Enabled;
            control.Visible = Visible;
            control.IncludeIf = IncludeIf;
            return control;
        }

        protected override void ApplyControlState()
        {
            // Only these four styles move grid parts; any other ControlType keeps the layout from
            // XAML.
            switch (ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle();
                    break;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
                case ControlStyle.TextUnit:
                    SetTextUnitStyle();
                    break;
            }
        }

        private void SetWaveStyle()
        {
           
            // Wave style stacks the parts: the label on row 0 across three columns, the status
            // icon and text on row 2, and the unit label below them on row 3, column 2.
            Label.Margin = new Thickness(4, 0, 0, 0);
            Grid.SetColumn(Label, 1);
            Grid.SetRow(Label, 0);
            Grid.SetColumnSpan(Label, 3);

            Grid.SetColumn(StatusIcon, 0);
            Grid.SetRow(StatusIcon, 2);

            Grid.SetColumn(Text, 1);
            Grid.SetRow(Text, 2);

            Grid.SetColumn(UnitLabel, 2);
            Grid.SetRow(UnitLabel, 3);

            // Limits of zero or less from the definition leave current values as they are;
            // MaxWidth sizes the label, not the text.
            if (Definition.MaxLength > 0)
                Text.MaxLength = Definition.MaxLength;

            if (Definition.MaxWidth > 0)
                Label.Width = Definition.MaxWidth; 
        }

        private void SetLineStyle()
        {
            // Line style puts everything on row 0 in the order label, icon, text, unit, with the
            // label fixed at 230 wide.
            Label.Width = 230;

            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);

            Grid.SetColumn(StatusIcon, 1);
            Grid.SetRow(StatusIcon, 0);
          
            Grid.SetColumn(Text, 2);
            Grid.SetRow(Text, 0);

            Grid.SetColumn(UnitLabel, 3);
            Grid.SetRow(UnitLabel, 0);
        }

        private void SetTextUnitStyle()
        {
            // Text-unit style shows only the text in column 0 and the unit in column 2, leaving
            // column 1 empty.
            Label.Visibility = Visibility.Collapsed;            
            StatusIcon.Visibility = Visibility.Collapsed;

            Grid.SetColumn(Text, 0);
            Grid.SetRow(Text, 0);

            Grid.SetColumn(UnitLabel, 2);
            Grid.SetRow(UnitLabel, 0);
        }

        private void SetPlainStyle()
        {
            // Plain style hides the label and puts the icon, indented by 10, before the text on
            // row 0; the unit label keeps whatever position it already has.
            Label.Visibility = Visibility.Collapsed;
            StatusIcon.Margin = new Thickness(10, 0, 0, 0);

            Grid.SetColumn(Text, 1);
            Grid.SetRow(Text, 0);

            Grid.SetColumn(StatusIcon, 0);
            Grid.SetRow(StatusIcon, 0);
        }

        #endregion

        #region C O N T R O L   I N I T I A L I Z A T I O N 

        public override void Initialize()
        {
            // base.Initialize and InitializeConverter run before any member of Definition is read
            // below.
            base.Initialize();
            this.InitializeConverter();
            
            // Enabled goes through the property, which sets TextGrid, and the text box itself is
            // then set as well.
            Enabled = Definition.Enabled;
            Text.IsEnabled = Definition.Enabled;

            // Any value other than "Right", null included, aligns left; the same holds for the
            // horizontal alignment below.
            switch (Definition.TextAlignment)
            {
                case "Left":
                    Text.TextAlignment = System.Windows.TextAlignment.Left;
                    break;
                case "Right":
                    Text.TextAlignment = System.Windows.TextAlignment.Right;
                    break;
                default:
                    Text.TextAlignment = System.Windows.TextAlignment.Left;
                    break;
            }

            switch (Definition.HorizontalAlignment)
            {
                case "Left":
                    Text.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    break;
                case "Right":
                    Text.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    break;
                default:
                    Text.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    break;
            }

            if (!Definition.ShowUnit)
            {
                UnitLabel.Visibility = Visibility.Collapsed;                
            }

            // The style follows the runtime type of Definition, tested in this order with the
            // first match winning; CreateControlDefinition maps each style back to the same type.
            if (Definition is WaveTextDefinition)
            {
                ControlType = ControlStyle.Wave;
            }
            else if (Definition is LineTextDefinition)
            {
                ControlType = ControlStyle.Line;
            }
            else if (Definition is TextDefinition)
            {
                ControlType = ControlStyle.Plain;
            }
            else // hides the label and status icon
            {
                ControlType = ControlStyle.TextUnit;
            }

            if (!String.IsNullOrEmpty(Definition.Background))
            {
                // BrushConverter accepts color names or hex strings such as "#FFFFFF"; a string it
                // cannot parse throws.
                var bc = new System.Windows.Media.BrushConverter();
                var brush = (System.Windows.Media.Brush)bc.ConvertFrom(Definition.Background);
                Text.Background = brush;
            }

            // A width of -1 keeps the size from XAML.
            if (Definition.Width != -1)
                Text.Width = Definition.Width;

            if (!String.IsNullOrWhiteSpace(Definition.Margin))
            {
                // Margin is four comma-separated numbers in Thickness order (left, top, right,
                // bottom) and applies to the whole control: "4,0,0,2" gives a left margin of 4 and
                // a bottom margin of 2. Fewer than four parts throws, and each part is parsed with
                // the current culture.
                var margins = Definition.Margin.Split(',');
                this.Margin = new Thickness
                    (Convert.ToDouble(margins[0]),
                     Convert.ToDouble(margins[1]),
                     Convert.ToDouble(margins[2]),
                     Convert.ToDouble(margins[3]));
            }

            // Layout must follow the ControlType choice above, and DataContext is set to the
            // control so the bindings in its XAML resolve against its own properties.
            ApplyControlState();                      
            this.DataContext = this;

            // The tab index comes from the device's control factory, and the text box is made a
            // tab stop.
            Text.TabIndex = (int)this.Device.ControlFactory.GetTabOrder();
            Text.IsTabStop = true;
        }

        #endregion

        #region A C T I O N 
       
        /// <summary>
        /// Marking the data item hot is what switches OnTextChanged and OnLostFocus from status
        /// mirroring to validation; nothing in this class sets it back to false.
        /// </summary>
        private void OnDataChanged()
        {            
            if (DataItem != null)
            {
                this.DataItem.IsHot = true;
            }
        }
        #endregion

        #region I D A T A C O N T R O L   I M P L E M E N T A T I O N S
        public override void Close()
        {
            base.Close();
        }

        public override void SetStatus(IOStatus status)
        {
            // Both the base status and the icon are updated, so callers need only this one call.
            base.SetStatus(status);
            StatusIcon.SetStatus(status);
        }

        public void SetStatusVisibility(Visibility visibility)
        {
            // When called off the UI thread, the method calls itself synchronously through the
            // Dispatcher at Normal priority and returns; the UI-thread pass sets the icon.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new SetStatusVisibilityDelegate(SetStatusVisibility),
                    visibility);
                    
                return;
            }
            else
            {
                StatusIcon.Visibility = visibility;
            }
            
        }

        #endregion

        #region I N P U T   V A L I D A T I O N   H E L P E R   M E T H O D S 

        private bool ValidateControlInput(string text)
        {
            // Returns true when the character must be rejected, which is how OnPreviewTextInput
            // uses it as Handled, and the type helpers follow the same rule. With no data item, no
            // variable definition or no data type, it returns false and the character gets
            // through.
            bool isValid = false;
            if (DataItem == null)
            {
                return false;
            }

            VariableDefinition definition = this.Device.GetVariableDefinition(DataItem.Name);

            if (definition != null)
            {
                if (definition.DataType != null)
                {
                    switch (definition.DataType)
                    {
                        // The listed integer types and any unrecognised type use the digits-only
                        // rule, Float and Double use the decimal rule on the whole text, and
                        // String uses the character rules.
                        case "Int":
                        case "Int8":
                        case "UInt16":
                        case "UInt32":
                        case "UInt64":
                            isValid = ValidateIntegerType(text);
                            break;
                        case "Float":
                        case "Double":
                            isValid = ValidateFloatType(text);
                            break;
                        case "String":
                            isValid = ValidateStringType(text);
                            break;
                        default:
                            isValid = ValidateIntegerType(text);
                            break;
                    }                    
                }                
            }

            return isValid;
        }

        //Allow only Alphabet and numbers without spaces
        private bool ValidateStringType(string text)
        {
            // Letters and digits pass at once; anything else is rejected unless a packedascii or
            // ascii format validator is configured.
            bool retVal = true;
            Regex regex = new Regex("^[A-Za-z0-9]+$");
            if (regex.IsMatch(text))
            {
                retVal = false;
            }

            var validatorsDefinition = this.Device.FDADeviceConfiguration.GetValidators(Definition.Name);
            if (validatorsDefinition != null && validatorsDefinition.Count > 0)
            {
                foreach (var validatorDefinition in validatorsDefinition)
                {
                    if (validatorDefinition is FormatValidatorDefinition)
                    {
                        if (((validatorDefinition as FormatValidatorDefinition).format == "packedascii")
                            || ((validatorDefinition as FormatValidatorDefinition).format == "ascii"))
                        {
                            // This character class holds word characters, whitespace and \W
                            // together, so it matches any text: with either format, every
                            // character gets through here.
                            regex = new Regex("^[a-zA-Z0-9_\\s\\.\\W+]*$");
                            if (regex.IsMatch(text))
                            {
                                retVal = false;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        private bool ValidateFloatType(string text)
        {
            bool retVal = true;
            // The decimal rule tests the text that would result if the character were added at the
            // end, whatever the caret position: with "12" in the box, "." gives "12." and passes,
            // while "a" gives "12a" and is rejected.
            if (text.StartsWith("-") || (this.Text.Text.StartsWith("-")))
            {
                // A minus typed into "5" is tested in front, as "-5", and passes; with "-3" in the
                // box, "4" gives "-34" and passes, while a second "-" gives "--3" and "-3-" and is
                // rejected.
                Regex negatifregex = new Regex("^-[0-9]*(?:\\.[0-9]*)?$"); //float pattern
                if ((text.StartsWith("-")) && (negatifregex.IsMatch(text + this.Text.Text)))
                {
                    retVal = false;
                }

                if (negatifregex.IsMatch(this.Text.Text + text))
                {
                    retVal = false;
                }
            }
            else
            {
                Regex regex = new Regex("^[0-9]*(?:\\.[0-9]*)?$"); //float pattern
                if (regex.IsMatch(this.Text.Text + text))
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        private bool ValidateIntegerType(string text)
        {
            bool retVal = true;
            // Digits only, so a minus sign, decimal point or space is rejected; the pattern also
            // matches an empty string.
            Regex regex = new Regex(@"^[0-9]*$"); ;
            if (regex.IsMatch(text))
            {
                retVal = false;
            }
            return retVal;
        }

        #endregion
               
        #endregion
    }
}
