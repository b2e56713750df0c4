/*
 * Runs the step that starts the 20 mA input trim. Entering the page clears the wizard's queued
 * pages, so the next path comes only from what Next or Cancel adds. Next writes 1 to Start20mATrim
 * at high priority, and a good status queues InputrimCompletedFlow. Any other status brings the
 * parent window forward when the controller handles the error, then replaces the pages with
 * Process_Abort_Flow. Cancel marks a custom abort and also routes to InputrimCompletedFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700BL
{
    internal class Input20mATrimMethod : MethodPage
    {
        public Input20mATrimMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// Called when the CancelButton was pressed by the user.
        /// </summary>
        /// <param name="callback">Callback after this method completed</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("InputrimCompletedFlow");
            callback();
        }

        /// <summary>
        /// Called when the page is entered by the wizard.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Clearing after the base entry leaves nothing queued behind this page until OnNext or
            // OnCancel adds a path.
            Wizard.RemoveAllPages();
        }

        /// <summary>
        /// Called when the NextButton was pressed by the user
        /// Writes the command that starts the 20 mA trim.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                return;
            }
            // Without the bindable items Next returns early and the callback is never called, so
            // the page does not advance.
            if ((Controller as WidgetController).BindableItemCollection == null)
            {
                _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                return;
            }

            ItemValueCollection writeValues = new ItemValueCollection();
            writeValues.Add(new ItemValue("Start20mATrim", 1));

            if (Controller.AsyncIO == null)
            {
                _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                return;
            }

            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, writeValues, delegate (WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                    return;
                }

                // A missing response or wizard ends here without calling the callback, so the page
                // does not advance.
                if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                {
                    _Log.Error("Input20mATrimMethod :: OnNext : WriteResponse value is Null");
                    return;
                }

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    // No pages are removed first, because Enter already cleared them.
                    Wizard.AddMethodPath("InputrimCompletedFlow");
                    callback();
                }
                else
                {
                    // The parent window is brought forward only for an error status that the
                    // controller reports as handled. A warning status still takes the abort path
                    // below, without that step.
                    if (StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            System.IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                    }

                    // Every status that is not good ends here: the trim is abandoned and the
                    // callback moves into the abort flow.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();                   
                }
            });
        }
    }
}
