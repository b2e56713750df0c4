/*
 * A date-entry field built on DataControl and laid out in one of three styles, Line, Wave or
 * Plain, chosen from the type of its definition. Initialize copies appearance settings from the
 * definition, applies the grid layout for that style and listens to its data item. Keystrokes and
 * text input that edit the date mark the data item hot. When the item reports that IsHot changed,
 * the picker and its inner text box turn yellow, and they turn white again when it is cleared.
 * Picking a date writes it to the data item and sets the status icon to pending, dynamic, static
 * or disabled.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using System.Windows.Media;
    using System.Windows.Input;
    using System.ComponentModel;
    using SOLRELIO.Configuration;
    using System.Windows.Automation;
    using SOLRELIO.UI;
    /// <summary>
    /// Interaction logic for DateControl.xaml
    /// </summary>
    public partial class DateControl : DataControl
    {
        /// <summary>
        /// Becomes true when Ctrl is pressed and false when any key other than V is pressed;
        /// Date_KeyDown sets it and both key handlers read it.
        /// </summary>
        public bool IsControlKeyDown { get; set; }

        public DateControl()
        {
            InitializeComponent();
           
        }

        /// <summary>
        /// Builds a definition from the current property values, with the concrete type following
        /// ControlType; a ControlType outside the three cases leaves definition null, and the Name
        /// assignment then throws NullReferenceException.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition definition = null;

            switch (ControlType)
            {
                case ControlStyle.Line:
                    definition = new LineDateDefinition();
                    break;
                case ControlStyle.Wave:
                    definition = new WaveDateDefinition();
                    break;
                case ControlStyle.Plain:
                    definition = new DateDefinition();
                    break;
            }

            definition.Name = ControlName;
            definition.Label = ControlLabel;
            definition.Enabled = Enabled;
            definition.Visible = Visible;
            return definition;
        }

        /// <summary>
        /// Moves Label, StatusIcon and Date between grid cells; a style value outside the three
        /// cases leaves the layout as it is.
        /// </summary>
        protected override void ApplyControlState()
        {
            switch (ControlType)
            {
                case ControlStyle.Line:
                    {
                        SetLineStyle();
                        break;
                    }
                case ControlStyle.Wave:
                    {
                        SetWaveStyle();
                        break;
                    }
                case ControlStyle.Plain:
                    {
                        SetPlainStyle();
                        break;
                    }
            }
        }

        /// <summary>
        /// Enablement is held by the inner picker only, so the label and status icon stay enabled
        /// when this is false.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return this.Date.IsEnabled;
            }
            set
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Date.IsEnabled = value;
                    }));
                }
                else
                {
                    this.Date.IsEnabled = value;
                }
            }
        }

        #region IControl Members

        public override void Initialize()
        {
            // Actions that need to be done outside of normal initialization
            base.Initialize();
            this.InitializeConverter();

            // The first matching type test wins; a definition that matches none of the three
            // leaves ControlType as it was, and ApplyControlState below uses that value.
            if (this.Definition is WaveDateDefinition)
            {
                this.ControlType = ControlStyle.Wave;
            }
            else if (this.Definition is LineDateDefinition)
            {
                this.ControlType = ControlStyle.Line;
            }
            else if (this.Definition is DateDefinition)
            {
                this.ControlType = ControlStyle.Plain;
            }

            // Accepts any string BrushConverter understands, such as "Yellow" or "#FF00FF00"; a
            // value it cannot parse throws out of Initialize.
            if (!string.IsNullOrEmpty(this.Definition.Background))
            {
                BrushConverter converter = new BrushConverter();

                Brush brush = (Brush)converter.ConvertFrom(Definition.Background);

                Date.Background = brush;
            }
            // A width of -1 means none was configured, so the picker keeps its own sizing.
            if (this.Definition.Width != -1)
            {
                Date.Width = this.Definition.Width;
            }

            if (!string.IsNullOrEmpty(this.Definition.Description))
            {
                // The localized description serves both as the tooltip and as the text passed to
                // the controller's help display.
                this.Date.ToolTip = Controller.ResourceProvider.GetString(this.Definition.Description);
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(this.Definition.Description));
            }

            // Apply the state of the control
            ApplyControlState();
            
            // Assign data context
            this.DataContext = this;

            // The subscription needs a data item present at Initialize; one assigned later is not
            // observed.
            if (this.DataItem != null)
            {
                this.DataItem.PropertyChanged += DataItem_PropertyChanged;
            }
        }

        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // PropertyChanged may arrive on any thread, so handling is marshalled
                // synchronously to the UI thread; failures are logged and not passed back to
                // whoever raised the event.
                this.Dispatcher.Invoke(new PropertyChangedEventHandler(this.ProcessPropertyChanged), sender, e);
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured While firing DataItem_PropertyChanged in DateControl", ex);
            }
        }
        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsHot is handled; DatePickerControl fills in TextBox when it renders, so before
            // the first render only the picker background changes.
            if (e.PropertyName == "IsHot")
            {
                if (this.DataItem.IsHot)
                {
                    this.Date.Background = Brushes.Yellow;

                    if (this.Date.TextBox != null)
                    {
                        this.Date.TextBox.Background = Brushes.Yellow;
                        this.Date.TextBox.BorderBrush = Brushes.Yellow;
                    }
                }
                else
                {
                    this.Date.Background = Brushes.White;

                    if (this.Date.TextBox != null)
                    {
                        this.Date.TextBox.BorderBrush = Brushes.White;
                        this.Date.TextBox.Background = Brushes.White;
                    }
                }
            }
        }

        /// <summary>
        /// Flags the value as edited by the user; the yellow highlight follows through
        /// ProcessPropertyChanged if the item raises PropertyChanged for IsHot, and repeated calls
        /// only set true again.
        /// </summary>
        private void OnDataChanged()
        {
            if (this.DataItem != null)
            {
                this.DataItem.IsHot = true;
            }
        }
        public override void Close()
        {
            base.Close();
        }
        #endregion

        /// <summary>
        /// Set the status indicator
        /// </summary>
        /// <param name="status"></param>
        public override void SetStatus(IOStatus status)
        {
            // The base class records the status first, then the icon shows the same status.
            base.SetStatus(status);
            

            this.StatusIcon.SetStatus(status);
        }


        #region Internal Methods

        private void SetWaveStyle()
        {
            // Label
            this.Label.Width = 180;
            // The label spans columns 1 and 2 of row 0 with a fixed width of 180 and a small left
            // indent, and the status icon and picker sit side by side in row 2, columns 0 and 1.
            this.Label.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            Grid.SetColumn(this.Label, 1);
            Grid.SetRow(this.Label, 0);
            Grid.SetColumnSpan(this.Label, 2);

            // Status
            if (this.StatusIcon.Visibility == Visibility.Visible)
            {
                Grid.SetColumn(this.StatusIcon, 0);
                Grid.SetRow(this.StatusIcon, 2);
            }
            else
            {
                Grid.SetColumn(this.StatusIcon, 0);
                Grid.SetRow(this.StatusIcon, 2);
            }

            Grid.SetColumn(this.Date, 1);
            Grid.SetRow(this.Date, 2);
        }

        private void SetLineStyle()
        {
            // Everything shares row 0: the label in column 0, the status icon in column 1 and the
            // picker in column 2.
            Grid.SetColumn(this.Label, 0);
            Grid.SetRow(this.Label, 0);

            Grid.SetColumn(this.StatusIcon, 1);
            Grid.SetRow(this.StatusIcon, 0);

            Grid.SetColumn(this.Date, 2);
            Grid.SetRow(this.Date, 0);
        }

        private void SetPlainStyle()
        {
            // The label is hidden, and the picker spans four columns from column 0, so it shares
            // cell 0,0 with the status icon.
            Label.Visibility = Visibility.Collapsed;

            Grid.SetColumn(this.StatusIcon, 0);
            Grid.SetRow(this.StatusIcon, 0);

            Grid.SetColumn(this.Date, 0);
            Grid.SetRow(this.Date, 0);
            Grid.SetColumnSpan(this.Date, 4);
        }
        #endregion

        /// <summary>
        /// Ctrl is tracked by hand so that a later V press counts as a paste; any other key except
        /// V clears the flag.
        /// </summary>
        private void Date_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Trace: pressing Ctrl and then V sets the flag, keeps it on V and marks the data
            // changed, while Ctrl then A clears it, so a later V alone does nothing.
            if (e.Key == System.Windows.Input.Key.LeftCtrl || 
                e.Key == System.Windows.Input.Key.RightCtrl)
            {
                this.IsControlKeyDown = true;
            }
            else if (e.Key != Key.V)
            {
                this.IsControlKeyDown = false;
            }

            if (IsControlKeyDown && e.Key == Key.V )
            {
                OnDataChanged();
            }

            // Keyboard.Modifiers must equal Control exactly, so Ctrl+Shift+X does not count as a
            // cut.
            if (e.Key == System.Windows.Input.Key.X && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                OnDataChanged();
            }

            // Deletions produce no text input, so PreviewTextInput never sees them and they are
            // caught here instead.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                OnDataChanged();
            }
        }
        private void Date_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key-up repeats the key-down checks and also treats Space as an edit, so one
            // Backspace calls OnDataChanged on both down and up, which only sets IsHot true again.
            if(Key.Space == e.Key)
            {
                OnDataChanged();
            }
          
            if (e.Key == Key.V && IsControlKeyDown )
            {
                OnDataChanged();
            }

            if (e.Key == Key.X && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                OnDataChanged();
            }

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                OnDataChanged();
            }
            
        }
        private void Date_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Fires for every typed character, before the inner text box applies it.
            OnDataChanged();
        }
        private void Combo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The sender is expected to be the DatePickerControl; any other sender makes control
            // null and the next line throws.
            DatePickerControl control = sender as DatePickerControl;
            DateTime? time = control.SelectedDate;

            if (this.DataItem != null)
            {
                // A current value of DateTime.MinValue means the item holds no date yet.
                DateTime currentValue = ((DateDataItem)this.DataItem).GetCurrentDataItem();

                // If the item already holds a date, a different picked date goes through
                // SetUserValue; if it holds none, the pick seeds it through SetCurrentDataItem; if
                // the picker is cleared (time is null), nothing is written.
                if (time.HasValue && currentValue != DateTime.MinValue)
                {
                    if (time != currentValue)
                    {
                        this.DataItem.SetUserValue(time);
                    }
                }
                else if (currentValue == DateTime.MinValue && time.HasValue)
                {
                    ((DateDataItem)this.DataItem).SetCurrentDataItem((DateTime)time);
                }
            }

            // Status order is hot as SendPending, then no data item as Disabled, then Dynamic for
            // a dynamic definition, else Static; the hot test checks for null because it runs
            // first.
            if (this.DataItem != null && this.DataItem.IsHot)
            {
                StatusIcon.SetStatus(IOStatus.SendPending);
                return;
            }
            if (this.DataItem == null)
            {
                StatusIcon.SetStatus(IOStatus.Disabled);
                return;
            }

            if (this.Definition.IsDynamic)
            {
                this.StatusIcon.SetStatus(IOStatus.Dynamic);
                return;
            }
            this.StatusIcon.SetStatus(IOStatus.Static);

        }
    }
}
