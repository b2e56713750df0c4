/*
 * Drives a wizard page for viscosity calibration factors. On entry it reads the viscosity range
 * selection index from the device asynchronously and shows only the matching one of four group
 * boxes. On Next it writes any pending user edits before the wizard moves on. Both the read and
 * the write finish in callbacks that run later, so each callback checks Controller again before
 * using it. Invalid input or a failed write replaces the remaining pages with the abort flow, and
 * Cancel swaps the current method path for the cancel flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    internal class CalibrationFactorWritePage : MethodPage
    {
        /// <summary>
        /// MethodPageWizard Constructor
        /// </summary>
        /// <param name="logger"></param>
        public CalibrationFactorWritePage(ILogger logger) : base(logger)
        {

        }
        /// <summary>
        /// Executed when user enters page
        /// </summary>
        public override void Enter()
        {
            // Without a controller the page returns at once, and the base Enter is not called
            // either.
            if (Controller == null)
            {
                return;
            }

            base.Enter();

            // Only the range selection item is requested, and its value alone decides which group
            // box is visible.
            ItemCollection actions = new ItemCollection();
            actions.Add(new Item("MBUS_ViscRangeSelIndex_Hart"));

            // Read asynchornously using IAsynchIOCapable.Read
            Controller.AsyncIO.ReadAsync(new OperationContext(), actions, delegate (ReadResponse readResponse)
            {
                // The read finishes after Enter has returned, possibly after the page was left, so
                // the controller is checked again here.
                if (Controller == null)
                {
                    return;
                }
                if (readResponse != null && readResponse.ResultCollection != null)
                {
                    SOLRELIO.Controls.GroupBoxLayout groupBox1 = Controller.GetControl("grpViscosityRange1") as SOLRELIO.Controls.GroupBoxLayout;
                    SOLRELIO.Controls.GroupBoxLayout groupBox2 = Controller.GetControl("grpViscosityRange2") as SOLRELIO.Controls.GroupBoxLayout;
                    SOLRELIO.Controls.GroupBoxLayout groupBox3 = Controller.GetControl("grpViscosityRange3") as SOLRELIO.Controls.GroupBoxLayout;
                    SOLRELIO.Controls.GroupBoxLayout groupBox4 = Controller.GetControl("grpViscosityRange4") as SOLRELIO.Controls.GroupBoxLayout;
                    // Each case sets the visibility of all four boxes, so every box must exist; if
                    // any one is missing, none of them is changed.
                    if (groupBox1 == null || groupBox2 == null || groupBox3 == null || groupBox4 == null)
                    {
                        return;
                    }
                    // The index is zero-based: a value of 2 shows grpViscosityRange3 and hides the
                    // other three. A value outside 0 to 3 matches no case, so every box keeps its
                    // current visibility.
                    Int32 visRangeUser = Convert.ToInt32(readResponse.ResultCollection["MBUS_ViscRangeSelIndex_Hart"].Value);
                    switch (visRangeUser)
                    {
                        case 0:
                            groupBox1.Visible = true;
                            groupBox2.Visible = false;
                            groupBox3.Visible = false;
                            groupBox4.Visible = false;
                            break;
                        case 1:
                            groupBox1.Visible = false;
                            groupBox2.Visible = true;
                            groupBox3.Visible = false;
                            groupBox4.Visible = false;
                            break;
                        case 2:
                            groupBox1.Visible = false;
                            groupBox2.Visible = false;
                            groupBox3.Visible = true;
                            groupBox4.Visible = false;
                            break;
                        case 3:
                            groupBox1.Visible = false;
                            groupBox2.Visible = false;
                            groupBox3.Visible = false;
                            groupBox4.Visible = true;
                            break;
                    }
                }
            });                     
        }

        /// <summary>
        /// On Next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard stays on this page.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            //3192 : Handling : While invalid user input is entered in write-only scenario data is getting written
            bool inValidUserInputExist = Controller.IsInValidHotItemsExist();
            // Invalid hot items are not written. The user is warned, the parent window is brought
            // back to the front after the dialog, and the rest of the wizard is replaced by
            // Process_Abort_Flow with Back and Next restored. No callback is made on this path.
            if (inValidUserInputExist == true)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                                                              SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr hWindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hWindow);
                }
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("Process_Abort_Flow");
                Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);
                return;
            }

            // The WORKING state holds until the write callback or the no-change branch restores
            // Back and Next.
            Wizard.SetButtonState(MethodPageButtonState.WORKING);

            // A write starts only when there are changes; with nothing changed the page restores
            // the buttons and advances at once.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1,delegate(WriteResponse writeCompleted)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    if (writeCompleted != null && (StatusCode.IsGood(writeCompleted.Status)))
                    {
                        _Log.Debug("CalibrationFactorWritePage :: CalibrationFactPage : Write is successfull");
                        Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);

                        // Pending items are cleared only after a good write, so a later Next does
                        // not send them again.
                        Controller.ClearAllHotItems();
                        callback(); 
                    }
                    else
                    {
                        _Log.Debug("CalibrationFactorWritePage :: CalibrationFactPage : Write is failed");
                        // Only an error status opens the controller's error dialog, and the parent
                        // window is brought forward again when that call returns true. A null
                        // response or a non-good status that is not an error skips the dialog but
                        // still aborts.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            bool isDestroyed = Controller.HandleErrorWarningMessages(writeCompleted);
                            if (isDestroyed && Controller.ParentWindow != null)
                            {
                                IntPtr hWindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWindow);
                            }
                        }

                        if (Wizard != null)
                        {
                            // The callback still runs after an abort, so the wizard advances into
                            // Process_Abort_Flow instead of staying here.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel clears the abort flag and removes only the current method path before
            // queueing CancelFlow, while the abort paths above call RemoveAllPages.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
