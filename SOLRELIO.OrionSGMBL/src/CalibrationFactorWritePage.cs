/*
 * Shows one of four viscosity-range group boxes and, on Next, writes any edited hot items to the
 * device. Enter reads MBUS_ViscRangeSelIndex_Hart asynchronously, and its callback makes visible
 * only the group that matches that index. OnNext first rejects input that fails its mask. It then
 * either writes the dirty hot items and waits for the result, or moves on at once, so the wizard
 * callback runs only after any write has finished. Invalid input and a failed write both replace
 * the remaining pages with the Process_Abort_Flow path.
 */
#region Using Directives
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.DTM;

#endregion
namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Wizard page that gets its Controller and Wizard through MethodPage and keeps no state of its
    /// own, so every decision comes from the device read or from the controller's hot items.
    /// </summary>
    class CalibrationFactorWritePage : MethodPage
    {
        #region Constructor
        public CalibrationFactorWritePage(ILogger logger)
            : base(logger)
        {
        }
        #endregion
        #region MethodPage Members
        public override void Enter()
        {
            // Without a controller there is nothing to read or show, so base.Enter is skipped as
            // well and the page stays as it is.
            if (Controller == null)
            {
                return;
            }
            base.Enter();

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("MBUS_ViscRangeSelIndex_Hart"));


            // The result arrives later in the callback, so the group boxes keep their current
            // visibility until the device answers.
            var operation = Controller.AsyncIO.ReadAsync(
                                                new OperationContext(),
                                                itemCollection,
                                                readResponse =>
                                                {
                                                    // The controller is checked again because the page
                                                    // may have been left before the asynchronous read
                                                    // completed.
                                                    if (Controller == null)
                                                    {
                                                        return;
                                                    }
                                                    if ((readResponse != null) && (readResponse.ResultCollection != null))
                                                    {
                                                        GroupBoxLayout group1 = Controller.GetControl("grpViscosityRange1") as GroupBoxLayout;
                                                        GroupBoxLayout group2 = Controller.GetControl("grpViscosityRange2") as GroupBoxLayout;
                                                        GroupBoxLayout group3 = Controller.GetControl("grpViscosityRange3") as GroupBoxLayout;
                                                        GroupBoxLayout group4 = Controller.GetControl("grpViscosityRange4") as GroupBoxLayout;
                                                        // All four boxes must exist; if any one is missing,
                                                        // none of them is changed.
                                                        if (group1 == null || group2 == null || group3 == null || group4 == null)
                                                        {
                                                            return;
                                                        }
                                                        // Index 0 to 3 selects group1 to group4. For
                                                        // example, a device value of 2 shows
                                                        // grpViscosityRange3 and hides the other three. Any
                                                        // other value leaves all four boxes as they were.
                                                        if (Convert.ToInt32(readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"].Value) == 0)
                                                        {
                                                            group1.Visible = true;
                                                            group2.Visible = false;
                                                            group3.Visible = false;
                                                            group4.Visible = false;
                                                        }
                                                        else if (Convert.ToInt32(readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"].Value) == 1)
                                                        {
                                                            group1.Visible = false;
                                                            group2.Visible = true;
                                                            group3.Visible = false;
                                                            group4.Visible = false;
                                                        }
                                                        else if (Convert.ToInt32(readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"].Value) == 2)
                                                        {
                                                            group1.Visible = false;
                                                            group2.Visible = false;
                                                            group3.Visible = true;
                                                            group4.Visible = false;
                                                        }
                                                        else if (Convert.ToInt32(readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"].Value) == 3)
                                                        {
                                                            group1.Visible = false;
                                                            group2.Visible = false;
                                                            group3.Visible = false;
                                                            group4.Visible = true;
                                                        }
                                                    }
                                                });
           
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Hot items whose text breaks the input mask are not written. The user is told, the
            // parent window is brought to the front so the message is seen, and the flow is
            // redirected to the abort path. The Next button is left enabled and callback is not
            // called, so the page does not advance by itself.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                    "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation,
                    SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (Controller.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }

                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("Process_Abort_Flow");
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Busy blocks further clicks while the write is outstanding; only the success branch
            // and the not-dirty branch set the buttons back to Enabled.
            Wizard.SetButtonState(MethodPageButtonState.Busy);

            if (Controller.IsDirty)
            {
                // Writes all pending hot items; the lambda runs when the device answers.
                Controller.AsyncIO.WriteHotItemsAsync(1,
                        writeCompleted =>
                        {
                            if (Controller == null || Controller.Device == null)
                            {
                                return;
                            }

                            // Only a good status counts as success. Hot items are cleared after
                            // the write so they are not written again, and callback then advances
                            // the wizard.
                            if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                            {
                                _Log.Debug("CalibrationFactorWritePage :: CalibrationFactPage : Write is successfull");

                                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                Controller.ClearAllHotItems();
                                callback();
                            }
                            else
                            {
                                _Log.Debug("CalibrationFactorWritePage :: CalibrationFactPage : Write is failed");

                                // Messages are shown only for an error status; a status that is
                                // neither good nor an error, or a null result, goes straight to
                                // the abort path without a message.
                                if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                                {
                                    if (Controller.HandleErrorWarningMessages(writeCompleted))
                                    {
                                        if (Controller.ParentWindow != null)
                                        {
                                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                            DTMPopupWindow.SetForegroundWindow(hwnd);
                                        }
                                    }
                                }

                                // The pages left in the wizard are replaced with
                                // Process_Abort_Flow before callback, so advancing leads into the
                                // abort flow instead of the next calibration page.
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("Process_Abort_Flow");

                                    callback();
                                }
                            }
                        });
            }
            else
            {
                
                // Nothing was edited, so there is nothing to write and the wizard advances at
                // once.
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback();
            }
        }
        /// <summary>
        /// After base.OnCancel, IsMethodAborted is cleared and only the current method path is
        /// dropped; then CancelFlow is queued and the callback is run.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
