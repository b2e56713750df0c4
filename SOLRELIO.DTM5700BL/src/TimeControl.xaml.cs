using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Localization;
using System.Windows.Controls.Primitives;
using Control = System.Windows.Controls.Control;

namespace SOLRELIO.DTM5700BL
{
    public partial class TimeControl : DataControl
    {
        private int _Count;

        public TimeControl()
        {
            InitializeComponent();
            timePicker.PropertyChanged += new PropertyChangedEventHandler(timePicker_PropertyChanged);
            timePicker.KeyDown += new KeyEventHandler(OnKeyDown);
            timePicker.KeyUp += new KeyEventHandler(OnKeyUp);
            
        }

        private void timePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        void OnKeyUp(object sender, KeyEventArgs e)
        {
            // HACK: System.Convert.ToDateTime evaluates to DateTime.Now IF _DeviceValue evaluates to a NULL reference. so we need
            // to try to set the DateTime to a decent known value and carry on. When the FDA attacks us later, we'll have better data
            // it should depend on what our control type is (ie timepicker, vs datepicker, vs Datetimepicker. for now we're just assuming
            // Time.
            if (DataItem.DeviceValue != null)
            {
                // Keeps the date part of the device value and replaces only its time of day with
                // the picker's time, for example a device value on some day at 08:00 plus a picked
                // 14:30 gives that same day at 14:30.
                DateTime selectedDateTime = ((Convert.ToDateTime(DataItem.DeviceValue)).Date) + ((sender as TimePickerControl).SelectedTime);
                DataItem.SetUserValue(selectedDateTime);
            }
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Initializes the IControl, including setting up any preferences in the IControl and
        /// Controller. Should only be called by the Controller.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            base.InitializeConverter();

            if (Definition.Width != -1) base.Width = Definition.Width;

            // Set the margins in the textbox
            if (!string.IsNullOrEmpty(Definition.Margin))
            {
                // Expects exactly four comma-separated numbers; fewer than four throws
                // IndexOutOfRange, and text that is not a number throws FormatException.
                string[] MarginList = this.Definition.Margin.Split(new char[] { ',' });
                base.Margin = new Thickness(
                    Convert.ToDouble(MarginList[0]),
                    Convert.ToDouble(MarginList[1]),
                    Convert.ToDouble(MarginList[2]),
                    Convert.ToDouble(MarginList[3]));
            }

            this.ApplyControlState();

            if (!string.IsNullOrEmpty(Definition.Description))
                ((Control)timePicker).ToolTip = Controller.ResourceProvider.GetString(Definition.Description);

            // Disabled controls get a grey background set here; the IsHot handler later sets
            // yellow or white and so replaces it.
            if (!Definition.Enabled)
                ((Control)timePicker).Background = (new BrushConverter().ConvertFrom("#D4D0C8") as Brush);


            DataContext = this;

            // We're setting background color within the control itself, but we need to react somewhere
            // if something external changes our IsHot state, (like if our actual value SET fails)
            if (DataItem != null)
                DataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDataItemPropertyChanged);

            this.MouseEnter += new System.Windows.Input.MouseEventHandler(OnMouseEnter);
        }

        private void UpdateDataitemBackground(DateTime Datetime)
        {
            if (DataItem.DeviceValue != null)
            {
                // A device value that differs from the given time marks the item hot; an equal one
                // clears the hot flag.
                if (Convert.ToDateTime(DataItem.DeviceValue) != Datetime)
                {
                    OnDataChanged();
                }
                else DataItem.IsHot = false;
            }
        }

        /// <summary>
        /// Sets the StatusControl to the specified IOStatus.
        /// </summary>
        /// <param name="status">Enum representing the I/O status that the control should display.</param>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);

            StatusIcon.SetStatus(status);
        }

        void OnDataChanged()
        {
            if (DataItem != null)
            {
                DataItem.IsHot = true;
            }
        }

        void OnValueChanged(object sender, EventArgs e)
        {
            // The value could be timestamp/datetime/int64/double etc... 
            // The conversion is done inside of SetUserValue(object var)
            if (DataItem != null)
            {
                System.Windows.Forms.DateTimePicker datetimePick = sender as System.Windows.Forms.DateTimePicker;
                DataItem.SetUserValue(datetimePick.Value);
            }
        }

        void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Keep track of our thread, be sure to update on our UI thread
                this.Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), new object[] { sender, e });
            }
            catch (Exception Ex)
            {
                // Logged and swallowed so an exception in the UI update does not reach whoever
                // raised the notification.
                _Log.Exception("Exception Captured", Ex);
            }
        }

        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataItem == null) return;

            if (e.PropertyName == "IsHot")
            {
                if (DataItem.IsHot) ((Control)timePicker).Background = Brushes.Yellow;
                else ((Control)timePicker).Background = Brushes.White;
            }

            // Only the time of day is moved into the picker; the date part of the value is dropped
            // here.
            if (e.PropertyName == "Value") // watch for a new value
                if (DataItem.Value != null)
                    timePicker.SelectedTime = Convert.ToDateTime(DataItem.Value).TimeOfDay;

            // A null value means the read has not finished, so the status shows it as still in
            // progress.
            if (DataItem.Value == null)
                StatusIcon.SetStatus(IOStatus.IOInProgress);
            else
            {
                // _Count allows at most two status updates for a non-null value; after that the
                // icon is left as it is, whatever changes later.
                if (Definition.IsDynamic && _Count <= 1)
                {
                    _Count++;
                    StatusIcon.SetStatus(IOStatus.IODynamic);
                    DataItem.IsDynamicData = true;
                }
                else if (_Count <= 1)
                {
                    StatusIcon.SetStatus(IOStatus.IOCompleted);
                }
            }
        }
        private void OnTimePickerMouseEnter(object sender, EventArgs e)
        {
            if (Definition == null || Controller == null) return;

            if (!string.IsNullOrEmpty(Definition.Description))
            {
                ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
            }
        }
        private void OnMouseEnter(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Definition == null || Controller == null) return;
            // Reacts only when the control raised the event itself, and the tooltip and help text
            // come from the definition's description.
            if (sender == this)
            {
                ((Control)timePicker).ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
            }
        }
        private void OnPreviewTextInput(System.Object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            OnDataChanged();
        }


    }
}
