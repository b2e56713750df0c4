/*
 * Runs a device reset as one wizard step. OnNext marks the reset as started, shows the resetting
 * text, switches the buttons to Abort, waits two seconds and reads the DeviceReset item
 * asynchronously. The response handler waits six more seconds, restores Cancel, reroutes to
 * Process_Abort_Flow on a status that is not good, and then advances. OnCancel uses IsResetStarted
 * to choose between SafeCancelFlow and CancelFlow.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Text;
using SOLRELIO.DTM;
using System.Windows;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class DeviceResetMethod : MethodPage
    {
        public DeviceResetMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Set only after OnNext passes its null check and never cleared here, so once a reset was
        /// requested every later cancel on this page takes SafeCancelFlow after a two-second wait.
        /// </summary>
        private bool IsResetStarted = false;
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Controller.ResourceProvider == null)
            {
                _Log.Error("DeviceResetMethod :: OnNext : Verification value is Null");
                return;
            }

            IsResetStarted = true;

            StaticTextBlock messageLabelCtrl = Controller.GetControl("methodMessage") as StaticTextBlock;
            if (messageLabelCtrl != null)
            {
                messageLabelCtrl.SetLabelText(Controller.ResourceProvider.GetString("res_Resetting"));
            }

            Wizard.SetButtonState(MethodPageButtonState.Abort);

            //Provide 2 Seconds delay for the slave to start the Device Reset
            System.Threading.Thread.Sleep(2000);

            ItemCollection devResetItems = new ItemCollection();
            devResetItems.Add(new Item("DeviceReset"));

            // The read carries only the session ID. The callback is invoked from the response
            // delegate, so the wizard advances only after the device answers and the six-second
            // wait has passed.
            Controller.AsyncIO.ReadAsync(new OperationContext() { SessionID = Controller.SessionID },
                                            devResetItems, delegate(ReadResponse readResponse)
                {
                    //Provide 6 Seconds delay for the slave to complete the Device Reset and successfully reboot
                    System.Threading.Thread.Sleep(6000);

                    // Returning here skips the callback, and the buttons stay in the Abort state
                    // because the Cancel state below is never reached.
                    if (Controller == null || Controller.Device == null || readResponse == null)
                    {
                        _Log.Error("DeviceResetMethod :: OnNext : DeviceReset value is Null");
                        return;
                    }

                    Wizard.SetButtonState(MethodPageButtonState.Cancel);

                    // Any status for which IsGood is false takes this path. The window is brought
                    // forward only if HandleErrorWarningMessages returns true, but the pages are
                    // replaced either way.
                    if (readResponse != null && Controller != null && !StatusCode.IsGood(readResponse.Status))
                    {
                        if (Controller.HandleErrorWarningMessages(readResponse))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                _Log.Info("DeviceResetMethod :: OnNext : DeviceReset  is Successful");
                                IntPtr uiHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(uiHandle);
                            }
                        }
                        if (Wizard != null)
                        {
                            //Remove all the defined process pages & go to Abort Alert Flow
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }

                    callback.Invoke();
                });

        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // A null wizard returns without invoking the callback, after the base cancel handling
            // has already run.
            if (Wizard == null)
            {
                return;
            }
            Wizard.IsCustomMethodAbort = true;

            Wizard.RemoveAllPages();

            if (IsResetStarted == true)
            {
                System.Threading.Thread.Sleep(2000);
                Wizard.AddMethodPath("SafeCancelFlow");
                callback.Invoke();
            }
            else
            {
                Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }

        }
    }
}
