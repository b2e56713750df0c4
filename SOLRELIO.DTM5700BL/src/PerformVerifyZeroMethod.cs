/*
 * Handles the Next press of the zero verification step. It writes diagnostic code 5 to the device.
 * If the write does not report an error, it hides the config warning layout, shows the
 * ZeroVerification control and starts a 20-second timer. When the timer fires, the page enables
 * only Next and runs the saved wizard callback on the UI thread. If the write reports an error,
 * the page leaves, clears every wizard page and routes to "Process_Abort_Flow". The _Timer and
 * _Callback fields carry state from OnNext to the timer handler, and OnCancel disposes any pending
 * timer before routing to "CancelFlow".
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace SOLRELIO.DTM5700BL
{
    class PerformVerifyZeroMethod : MethodPage
    {
        /// <summary>
        /// Pending verification timer, or null when none runs. Both the timer handler and OnCancel
        /// null it, so a late Elapsed from a cancelled timer fails the sender check and does
        /// nothing.
        /// </summary>
        private Timer _Timer = null;
        /// <summary>
        /// Saved by OnNext so the timer handler can advance the wizard 20 seconds later.
        /// </summary>
        private LoadNextCallback _Callback;
        private StaticTextBlock _TextControl;

        public PerformVerifyZeroMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Returns before the wizard advances; the callback runs later, from the failure branch or
        /// from OnTimerElapsed.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            _Callback = callback;
            // Buttons stay disabled while the asynchronous write is in flight, so Next cannot be
            // pressed twice.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);
            ItemValueCollection list = new ItemValueCollection();
            list.Add(new ItemValue("DiagnosticCode", 5));
            if (Controller == null)
            {
                _Log.Error("PerformVerifyZeroMethod :: OnNext : Controller value is NULL.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, list, (writeResponse) =>
            {
                // A null response is not treated as an error, so it takes the HandleVisible branch
                // like a success.
                if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    Controller.HandleErrorWarningMessages(writeResponse);
                    if (Wizard != null)
                    {
                        // Leave runs before the pages are removed; the callback then makes the
                        // wizard load the abort flow just queued.
                        Leave();

                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                }
                else
                {

                    HandleVisible();
                }

            });
        }

        /// <summary>
        /// If either control is missing, this logs and returns before the timer is created, so the
        /// saved callback is not invoked.
        /// </summary>
        private void HandleVisible()
        {
            Wizard.SetButtonState(MethodPageButtonState.Disabled);
            // Follows the Disabled state so the processing indicator is shown while Next and
            // Previous stay off.
            Wizard.SetButtonState(MethodPageButtonState.ProcessingVisible);

            IControl control = Controller.GetControl("ChangingConfigWarningLayout");
            if (control != null)
            {
                control.Visible = false;
                IControl zeroVerificationControl = Controller.GetControl("ZeroVerification");

                if (zeroVerificationControl != null)
                {
                    zeroVerificationControl.Visible = true;
                }
                else
                {
                    _Log.Error("PerformVerifyZeroMethod :: HandleVisible : ZeroVerification value is NULL.");
                    return;
                }
            }
            else
            {
                _Log.Error("PerformVerifyZeroMethod :: HandleVisible :ChangingConfigWarningLayout is NULL.");
                return;
            }
            // 20000 ms gives the device 20 seconds before Next is offered. Setting Enabled already
            // starts the timer, so the Start call adds nothing.
            _Timer = new Timer();
            _Timer.Interval = 20000;
            _Timer.Enabled = true;
            _Timer.Start();

            _Timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (sender != _Timer)
            {
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.EnableOnlyNext);
            // System.Timers.Timer repeats by default, so it is stopped and disposed here to fire
            // once.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;

            if (Controller == null)
            {
                _Log.Error("PerformVerifyZeroMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            _TextControl = Controller.GetControl("ZeroVerification") as StaticTextBlock;
            if (_TextControl== null)
            {
                _Log.Error("PerformVerifyZeroMethod :: OnTimerElapsed : ZeroVerification value is NULL.");
                return;
            }

            // Elapsed runs on a thread-pool thread, so the callback is marshalled onto the
            // dispatcher of the ZeroVerification text block; Invoke blocks until it finishes.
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
            // The field is nulled before stopping, so an Elapsed already queued sees a different
            // sender and returns.
            System.Timers.Timer timer = _Timer;
            _Timer = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            // Clears the aborted flag and swaps the current path for "CancelFlow" before calling
            // back, so the wizard loads the cancel flow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
