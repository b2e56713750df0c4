/*
 * Handles Next and Cancel for the third discrete output page of a device wizard. After rejecting
 * pending values that fail their input mask, Next reads the DiscreteOutput3Assignment item: a
 * value of 101 routes to the DiscreteFS4ChannelDFlow, any other value to a channel E flow chosen
 * by the license feature. Unsaved changes are then written; a good write keeps that route, and any
 * other result replaces it with the abort flow. Without unsaved changes the route is decided
 * again, and a missing assignment sends the wizard to the abort flow. Cancel removes only the
 * current method path before queuing the cancel flow.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// IODiscreteOutput3Page
    /// </summary>
    internal class IODiscreteOutput3Page : MethodPage
    {
        /// <summary>
        /// IODiscreteOutput3Page Constructor
        /// </summary>
        public IODiscreteOutput3Page(ILogger logger)
            : base(logger)
        {
             // Kept in _Log for the errors logged when the controller or device is missing.
             _Log = logger;
        }

        /// <summary>
        /// Method called when the next button is clicked.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // No controller or device means no routing or write, and the callback is never called.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IODiscreteOutput3Page :: OnNext : Verification value is Null");
                return;
            }
            
            // Values failing their mask keep the page: warning, parent window raised,
            // DonotChangeOnNext, and no callback.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK,
                    MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.SOLRELIOMessageBox_Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                }
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                return;
            }

            // ODI I/O Assignment
            DataItem itemOutput3 = Controller.GetItem("DiscreteOutput3Assignment");
            if (itemOutput3 != null && itemOutput3.Value != null)
            {
                // Convert.ToInt16 throws if the value cannot be converted to a 16-bit integer; a
                // value of 101 leads to DiscreteFS4ChannelDFlow, while 100 or any other value
                // falls to the license check.
                if (Convert.ToInt16(itemOutput3.Value) == 101)
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("DiscreteFS4ChannelDFlow");
                }
                else if (Controller.Device.IsFeatureEnabled("IsChannelELicensed") == true)
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("ChannelEFlow");
                }
                else
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("ChannelENotLicensedFlow");
                }
            }
            // process all the pending I/O settings
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    // The write finishes later, so the controller and device are checked again; if
                    // either is gone, the step ends without a callback.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("IODiscreteOutput3Page :: OnNext : Verification value is Null");
                        return;
                    }
                    // On a good write the flow selected from the assignment stays queued.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else if (writeCompleted != null && Controller != null
                               && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        // Only an error status for which HandleErrorWarningMessages returns true
                        // raises the parent window again.
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                        }
                    }
                    // Any other outcome, a null response included, drops the chosen route in
                    // favour of the abort flow.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            }
            else
            {
                // With nothing written the routing is evaluated again from the same value, so it
                // yields the same path as above.
                if (itemOutput3 != null && itemOutput3.Value != null)
                {
                    if (Convert.ToInt16(itemOutput3.Value) == 101)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("DiscreteFS4ChannelDFlow");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsChannelELicensed") == true)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("ChannelEFlow");
                    }
                    else
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("ChannelENotLicensedFlow");
                    }
                }
                else
                {
                    // A missing assignment here has no route to take, so the wizard goes to the
                    // abort flow.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                }
                callback();
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
            }

        }

        /// <summary>
        /// Unlike the other pages, cancel sets IsMethodAborted to false and removes only the
        /// current method path, not every page, before queuing the cancel flow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            //Set the flag to indiate whether the user had aborted or not
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

    }
}
