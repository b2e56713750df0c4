/*
 * Completion page for the mA input trim. Enter shows Cancel and Next and starts a 2-second timer.
 * When the timer fires, the handler disposes it, leaves only Next enabled and sets
 * ma_input_return_label to the res_SafePage resource text. Because System.Timers.Timer raises
 * Elapsed on a pool thread, that update goes through the label's dispatcher. _Timer is shared by
 * Enter, the handler and OnCancel, and null means no countdown is pending. Cancel stops a pending
 * timer, clears IsMethodAborted, drops only the current method path and queues CancelFlow.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class mAInputTrimCompletedMethod : MethodPage
    {
        #region Variables

        /// <summary>
        /// Null while no countdown is pending. The elapsed handler and OnCancel both set it to
        /// null.
        /// </summary>
        private System.Timers.Timer _Timer;
        private StaticTextBlock _TextControl;

        #endregion

        #region Constructor
        public mAInputTrimCompletedMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Functions

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Cancel);
            Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Next);
            _Timer = new System.Timers.Timer();
            // 2000 ms gives a 2-second delay. AutoReset is left at its default of true, so the
            // handler stops the timer itself to make it fire once.
            _Timer.Interval = 2000;
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
            
        }

        #endregion

        #region Private events
        /// <summary>   Timer Elapsed method. Used to show the return label text. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Ignores ticks from a timer that is no longer current. For example, after OnCancel
            // sets _Timer to null, a late tick's sender no longer matches and is dropped.
            if (sender != _Timer)
            {
                return;
            }
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
            // After the delay only Next remains enabled.
            Wizard.SetButtonState(MethodPageButtonState.Next);

            // Get the TextControl
            _TextControl = Controller.GetControl("ma_input_return_label") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("mAInputTrimCompletedMethod :: OnTimerElapsed : ma_input_return_label value is Null");
                return;
            }
            // Check if it's the correct dispatcher thread
            if (_TextControl.Dispatcher.CheckAccess())
            {
                _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_SafePage"));
            }
            else
            {
                _TextControl.Dispatcher.Invoke((Action)(() => _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_SafePage"))));
                
            }
           
        }
        #endregion

        #region Private Events
        
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Takes the timer into a local and clears the field first, so a tick that arrives
            // meanwhile fails the sender check in the elapsed handler.
            System.Timers.Timer timer = _Timer;
            _Timer = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            // Unlike the other cancel handlers, this one resets IsMethodAborted and removes only
            // the current method path instead of all pages before queuing CancelFlow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
