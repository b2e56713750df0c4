/*
 * Starts automatic flow zeroing. On Next it writes PerformAutoFlowZero = 1. On a good status it
 * disables the buttons, queues "StartPage" and starts a 1-second timer, whose handler runs the
 * saved callback on the UI thread of FlowMustBeZeroLabel. On any other result it enables only
 * Previous, replaces the path with "Process_Abort_Flow" and calls back at once. The _Timer and
 * _Callback fields carry state from OnNext to the timer handler. OnCancel disposes a pending timer
 * before routing to "CancelFlow".
 */
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Data;
using System.Timers;

namespace SOLRELIO.DTM5700BL
{
    class ZeroCalibrationStartMethod : MethodPage
    {
        /// <summary>
        /// Pending delay timer, or null when none runs. Both the handler and OnCancel null it, so a
        /// late Elapsed fails the sender check.
        /// </summary>
        private Timer _Timer=null;
        /// <summary>
        /// Stored before the write so the timer handler can advance the wizard once the delay ends.
        /// </summary>
        private LoadNextCallback _Callback;
        private StaticTextBlock _TextControl;

        public ZeroCalibrationStartMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            _Callback = callback;
            // Buttons are disabled before the write so Next cannot start a second zeroing.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            ItemValueCollection itemCollection = new ItemValueCollection();
            itemCollection.Add(new ItemValue("PerformAutoFlowZero", 1));

            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnNext : Controller value is NULL.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, itemCollection, (writeCallback) =>
            {
                // The status code is cast to StatusCode and must be good. A null response falls to
                // the failure branch.
                if (writeCallback != null && StatusCode.IsGood((StatusCode)writeCallback.Status.Code))
                {
                    HandleVisible();
                    // The path is added before the timer's callback, so that the wizard loads
                    // StartPage next.
                    Wizard.AddMethodPath("StartPage");
                    Wizard.SetButtonState(MethodPageButtonState.Disabled);
                }
                else
                {
                    if (Wizard != null)
                    {
                        // Failure leaves only Previous active and routes to the abort flow at
                        // once, without a timer.
                        Wizard.SetButtonState(MethodPageButtonState.EnableOnlyPrevious);
                        Wizard.IsMethodAborted = false;
                        Wizard.RemoveCurrentMethodPath();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                }
            });
        }

        private void HandleVisible()
        {
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            _Timer = new Timer();
            // 1000 ms, so the wizard advances about one second after a good write. Setting Enabled
            // already starts the timer.
            _Timer.Interval = 1000;
            _Timer.Enabled = true;
            _Timer.Start();

            _Timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Events from a timer that is no longer current are ignored.
            if (sender != _Timer)
            {
                return;
            }
            // The timer is stopped and disposed so the callback fires once, since
            // System.Timers.Timer repeats by default.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;

            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            // The label is used only for its dispatcher; if it is not a StaticTextBlock, the
            // callback is not run.
            _TextControl = Controller.GetControl("FlowMustBeZeroLabel") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnNext : FlowMustBeZeroLabel value is NULL.");
                return;
            }

            // Elapsed runs on a thread-pool thread, so the callback is marshalled onto the label's
            // UI thread.
            if (_TextControl.Dispatcher.CheckAccess())
                _Callback();
            else
                _TextControl.Dispatcher.Invoke(
                                    () =>
                                    {
                                        _Callback();
                                    });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The field is nulled before stopping, so a queued Elapsed sees a different sender and
            // returns.
            System.Timers.Timer timer = _Timer;
            _Timer = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
