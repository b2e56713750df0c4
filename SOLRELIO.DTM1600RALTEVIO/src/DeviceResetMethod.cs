/*
 * Resets the device. On Next, the page shows a resetting message, disables the buttons, writes a
 * true reset command and waits before re-enabling the wizard. A field records that the reset has
 * begun, so that Cancel can choose the safe cancel flow instead of the plain one. A write that is
 * not good replaces all queued pages with the abort flow, while a good write simply advances.
 */
using System.Threading;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using NLog;



namespace SOLRELIO.DTM1600RALTEVIO
{
    class DeviceResetMethod : MethodPage
    {
        /// <summary>
        /// Set once Next begins the reset and never cleared by this page. Cancel reads it to choose
        /// its path.
        /// </summary>
        private bool IsResetStarted = false;

        public DeviceResetMethod(Logger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Controller.ResourceProvider == null)
            {
                _Log.Error("DeviceResetMethod :: OnNext : Verification value is Null");
                return;
            }
            IsResetStarted = true;
            StaticTextBlock methodMessage = Controller.GetControl("methodMessage") as StaticTextBlock;
            if (methodMessage != null)
            {
                methodMessage.SetLabelText(Controller.ResourceProvider.GetString("res_Resetting"));
            }

            // The buttons stay disabled until the write callback re-enables them.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);
            // The two-second pause runs on the calling thread before the write is issued.
            Thread.Sleep(2000);
            ItemValueCollection Reset = new ItemValueCollection();
            Reset.Add(new ItemValue("DeviceReset", true));
            Controller.AsyncIO.WriteAsync(new OperationContext(){Priority = 1}, Reset, (WriteResponse writeResponse) =>
            {

                // The callback blocks for thirteen seconds before acting on the response.
                // Re-enabling the buttons and routing therefore happen only after that delay.
                Thread.Sleep(13000);

                if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null)
                {
                    _Log.Error("DeviceResetMethod :: OnNext : DeviceReset value is Null");
                    return;
                }
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                
                
               
                // Any status that is not good, not only an error, sends the wizard to the abort
                // flow. The callback is called in either case.
                if (writeResponse != null && Controller != null && !StatusCode.IsGood(writeResponse.Status))
                {
                    if (Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null)
                    {
                        _Log.Info("DeviceResetMethod :: OnNext : DeviceReset  is Successful");
                        var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(handle);
                    }

                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();

                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                callback();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null)
            {
                return;
            }
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            // Once a reset has started, cancel waits two seconds and routes to the safe cancel
            // flow. Before that, it takes the plain cancel flow.
            if (IsResetStarted)
            {
                System.Threading.Thread.Sleep(2000);
                Wizard.AddMethodPath("SafeCancelFlow");
                callback();
            }
            else
            {
               Wizard.AddMethodPath("CancelFlow");
               callback();
            }
        }
    }
}
