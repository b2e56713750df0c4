/*
 * Text block that counts down fifteen minutes, once a second, and shows the remaining minutes and
 * seconds through a localized format string, replaced by a localized completion message at zero.
 * Initialize styles the block from a TimerDefinition and hooks mouse movement to show the
 * control's help and label. StartTimer and StopTimer drive the countdown and share the start time,
 * tick count and IsExpired flag with the tick handler. Controller must be set before the timer
 * ticks or the mouse moves, because both look up strings through it.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using SOLRELIO.Network;
namespace SOLRELIO.Controls
{
    public class TimerControl : TextBlock, IControl, IDisposable, IControlEx
    {
        #region PublicProperties

        /// <summary>
        /// Initializes a new instance of the TimerControl class.
        /// </summary>
        public TimerControl()
        {
        }

        /// <summary>
        /// Starts true so a timer that was never started reports as expired; StartTimer clears it
        /// and StopTimer sets it again.
        /// </summary>
        bool _IsExpired = true;

        public bool IsExpired
        {
            get { return _IsExpired; }
            set { _IsExpired = value; }
        }
        #endregion PublicProperties


        #region Methods

        private System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();
        System.DateTime dateTime = new System.DateTime();
        /// <summary>
        /// Seconds elapsed since the last StartTimer; the tick handler subtracts this count from
        /// the fixed start time rather than decrementing a stored remainder.
        /// </summary>
        int TimerCount = 0;


       
        #endregion Methods

       

        #region Protected Methods

        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {

                if (Device != null)
                {
                    Device = null;
                }
            }
        }

        

        #endregion Protected Methods

        #region IControl Members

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
                // Only the flag is recorded; unlike Visible, no WPF property such as IsEnabled is
                // changed.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() => { _Enabled = value; }));
                }
                else
                {
                    _Enabled = value;
                }
            }
        }

        public bool _Visible = false;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // false maps to Collapsed, so the timer gives up its layout space while hidden.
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public  void Initialize()
        {
            // With a Definition that is not a TimerDefinition, the whole styling block is skipped
            // and no mouse handler is attached.
            TimerDefinition td = Definition as TimerDefinition;
          

            if (td != null)
            {
                this.TextWrapping = TextWrapping.Wrap;
                // Unrecognized weights leave the inherited font weight in place.
                switch (td.FontWeight)
                {
                    case "Bold":
                        {
                            this.FontWeight = FontWeights.Bold;
                            break;
                        }
                    case "Normal":
                        {
                            this.FontWeight = FontWeights.Normal;
                            break;
                        }
                    case "SemiBold":
                        {
                            this.FontWeight = FontWeights.SemiBold;
                            break;
                        }
                }
                // Only "Center" is handled, and it sets the block's HorizontalAlignment rather
                // than the alignment of its text.
                switch (td.TextAlignment)
                {
                    case "Center":
                        {
                            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            break;
                        }
                }

                // A null value or "-1" leaves Width unset so the block sizes to its text; any
                // other value must parse as a number.
                if (td.FieldWidth != null && td.FieldWidth != "-1")
                {
                    this.Width = Convert.ToDouble(td.FieldWidth);
                }
                
                if (string.IsNullOrWhiteSpace(td.Margin))
                {
                    // A blank margin falls back to left -1, top 5, right 0, bottom 5.
                    this.Margin = new Thickness(-1, 5, 0, 5);
                }
                if (!string.IsNullOrWhiteSpace(td.Margin))
                {
                    // A set margin needs at least four comma-separated numbers, in
                    // left,top,right,bottom order, parsed with the current culture.
                    string[] values = this.Definition.Margin.Split(',');
                    this.Margin = new Thickness(Convert.ToDouble(values[0]), Convert.ToDouble(values[1]), Convert.ToDouble(values[2]), Convert.ToDouble(values[3]));
                }

                this.MouseMove += new System.Windows.Input.MouseEventHandler(StaticTextBlock_MouseMove);
            }
        }

        #region TimerMethods


        void _Timer_Tick(object sender, EventArgs e)
        {
            TimerCount++;
            // After 61 ticks the span is 61 seconds, so 00:15:00 minus 61 s gives 00:13:59 and the
            // text shows minute 13, second 59.
            System.TimeSpan span = new TimeSpan(0, 0, TimerCount);//hour,min,sec
            System.DateTime newTimer = dateTime.Subtract(span);
          
            // The CalibrationTimer resource is formatted with the minute as argument 0 and the
            // second as argument 1.
            string timerText = string.Format(Controller.ResourceProvider.GetString("CalibrationTimer"), 
                newTimer.Minute, newTimer.Second);
            this.Text = timerText;
            System.TimeSpan ts = newTimer.TimeOfDay;
         
            
            // Both parts must reach zero: at 00:00:59, Minutes is 0 but Seconds is 59, so the
            // countdown ends only on tick 900 at 00:00:00.
            if (ts.Minutes <= 0)
            {
                if (newTimer.TimeOfDay.Seconds <= 0)
                {
                    StopTimer();
                    // StopTimer leaves Text alone, so the completion message is set here, after
                    // the timer has stopped.
                    this.Text = Controller.ResourceProvider.GetString("WaitCompleted"); ;
                }
            }
            this.DataContext = this;
        }


        private void StaticTextBlock_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            
            // Nothing is shown when the definition has no description; the label is shown only
            // together with the help text.
            if (!string.IsNullOrWhiteSpace(Definition.Description))
            {
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
            }
        }

        public void StartTimer()
        {
            // The start is DateTime's default (midnight of year 1) plus 15 minutes, i.e. 00:15:00,
            // and each tick subtracts its running second count from it.
            dateTime = new System.DateTime();
            TimerCount = 0;
            dateTime = dateTime.AddMinutes(15);
            // Interval is in milliseconds. A Windows Forms timer raises Tick through the message
            // loop of the thread that created it, so the handler sets Text without a dispatcher.
            _Timer.Interval = (1 * 1000); //1 Second
            // Removing before adding keeps exactly one Tick handler across restarts, so a second
            // StartTimer does not make the count advance twice per second.
            _Timer.Tick -= new EventHandler(this._Timer_Tick);
            _Timer.Tick += new EventHandler(this._Timer_Tick);
            this.Text = string.Empty;
            IsExpired = false;
            _Timer.Start();
        }

        public void StopTimer()
        {
            if (_Timer != null)
            {
                // Resets the count and marks the timer expired; the displayed text is left as it
                // was.
                TimerCount = 0;
                IsExpired = true;
                _Timer.Stop();
            }
        }

        #endregion TimerMethods


        #endregion IControl Members

        #region IControlEx Members

        public void Close()
        {
            // Requires Device to be set, since the control is unregistered through it.
            Device.RemoveControl(this);
        }

        #endregion
    }
}
