/*
 * Edits settings on the Secondary MA Output page, writes them to the device on Next, and refreshes
 * the damping item when the page is re-entered. Enter and ReEnter set the Reenter button state,
 * and ReEnter also starts an asynchronous refresh of "AddedDampingOnSecondaryMaOutput". OnNext
 * checks input masks and then writes pending edits. A good status continues; any other status
 * moves to the process abort flow, and an error status also shows a rejection dialog listing the
 * failing parameters. OnCancel replaces only the current method path with the cancel flow.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    class SecondaryMAOPage : MethodPage
    {
        public SecondaryMAOPage(ILogger logger) : base(logger)
        {
            _Log = logger;
            System.Diagnostics.Debug.WriteLine("SecondaryMAOPage");
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Reenter); //To enable back button and grey out method explorer
        }
        public override void ReEnter()
        {
            base.ReEnter();
            System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::ReEnter >>>");
            _Log.Debug("SecondaryMAOPage :: maOutput2Page : ReEnter");

            Wizard.SetButtonState(MethodPageButtonState.Reenter); //To enable back button and grey out method explorer

            // The button state is set before this check, so it changes even when no refresh can be
            // made.
            if (Controller == null || Controller.Device == null)
                return;

            // Refreshing values of Secondary MA Output while Re Enter
            Data.ItemCollection refreshItems = new Data.ItemCollection();
            refreshItems.Add(new Data.Item("AddedDampingOnSecondaryMaOutput"));
            // The refresh is started and not awaited, and only this one item is reread.
            Controller.RefreshAsync(refreshItems);

            System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::ReEnter <<<");
        }


        public override void OnNext(LoadNextCallback callback)
        {
            System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::OnNext >>>");
            if (Controller == null || Controller.Device == null)
                return;

            // A mask mismatch stops here with a dialog and enabled buttons. Nothing is written and
            // the callback is not invoked.
            bool isCheckInputMask = Controller.IsInValidHotItemsExist();
            if (isCheckInputMask)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Enable);
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.Disable);
            if (Controller.IsDirty)
            {
                System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::OnNext-Controller.IsDirty");
                IAsyncIO asyncIOProvider = Controller.AsyncIO;
                int priority = 1;
                Client.DeviceWriteCallback asyncWriteCallback = null;

                asyncWriteCallback = new Client.DeviceWriteCallback((Client.WriteResponse writeCompleted) =>
                {
                    if (Controller == null || Controller.Device == null || writeCompleted == null)
                        return;

                    // Any non-good status leads to the abort flow, and only an error status also
                    // shows the rejection dialog.
                    if (Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::OnNext-const.IsGood");
                        _Log.Debug("SecondaryMAOPage :: maOutput2Page : Write is sucessfull");
                        Wizard.SetButtonState(MethodPageButtonState.Enable);
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else if (writeCompleted != null && Common.StatusCode.IsError(writeCompleted.Status))
                    {
                        System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::OnNext-StatusCode.IsError");
                        _Log.Debug("SecondaryMAOPage :: maOutput2Page : Write is failed");

                        // The dialog text is built line by line: a rejection header, one line per
                        // result whose status is an error, then one response line. For example,
                        // with failed items A and B the text has four lines: the header,
                        // "Parameter : " plus A's label, the same for B, and the Response line.
                        System.Text.StringBuilder sbErrMsg = new System.Text.StringBuilder();
                        sbErrMsg.AppendLine(Controller.Device.ResourceProvider.GetString("res_TransmitterRejected"));
                        // Each failed result's Name is turned into a display label by the device,
                        // and results whose status is not an error add no line.
                        foreach (Data.ItemResult fail in writeCompleted.ResultCollection)
                        {
                            if (Common.StatusCode.IsError(fail.StatusCode))
                            {
                                string lbl = Controller.Device.GetLabelForItem(fail.Name);
                                sbErrMsg.AppendLine(Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + lbl);
                            }
                        }
                        // The response text is taken from the first result only, even when several
                        // items failed; an empty result collection adds no response line.
                        Data.ItemResult firstResult = writeCompleted.ResultCollection.FirstOrDefault();
                        if (firstResult != null)
                            sbErrMsg.AppendLine(Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(firstResult.StatusCode.Message));
                        // The built text is passed where the mask dialog passes a resource key,
                        // and the last argument is true instead of false.
                        Controller.Device.ShowUserDialog(sbErrMsg.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button1, true);
                        if (Controller.ParentWindow != null)
                        {

                            System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                        }

                    }

                    // Reached for every non-good status. The wizard's pages are replaced by the
                    // abort path, and the callback moves into it.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });

                asyncIOProvider.WriteHotItemsAsync(priority, asyncWriteCallback);
            }
            else
            {
                // With nothing pending, the callback runs first and the buttons are enabled
                // afterwards.
                callback();
                System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::OnNext-Controller.IsDirty-Else");
                Wizard.SetButtonState(MethodPageButtonState.Enable);
            }
            System.Diagnostics.Debug.WriteLine("SecondaryMAOPage::OnNext <<<");
        }

        /// <summary>
        /// Cancelling resets IsMethodAborted, removes only the current method path and does not
        /// call the base OnCancel.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }


    }
}
