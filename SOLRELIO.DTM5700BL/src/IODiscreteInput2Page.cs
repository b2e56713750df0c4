/*
 * Handles Next and Cancel for the second discrete input page of a device wizard. Next rejects
 * pending values that fail their input mask, then queues the channel E pages chosen by whether the
 * device reports the channel E license feature. Pending items are then written with
 * device-reconfiguration priority; a good write keeps the queued channel E pages and advances,
 * while any other result replaces every remaining page with the abort flow. With nothing pending
 * the wizard advances at once. Cancel flags a custom abort and replaces the remaining pages with
 * the cancel flow.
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
    /// IODiscreteInput2Page
    /// </summary>
    internal class IODiscreteInput2Page : MethodPage
    {
        /// <summary>
        /// IODiscreteInput2Page Constructor
        /// </summary>
        public IODiscreteInput2Page(ILogger logger)
            : base(logger)
        {
             // Kept in _Log for the null-state errors reported from OnNext and the write callback.
             _Log = logger;
        }

        /// <summary>
        /// Method called when the next button is clicked.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device there is no validation, routing or write, and the
            // callback is not called.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IODiscreteInput2Page :: OnNext : Verification value is Null");
                return;
            }
            
            // Values failing their mask stop the step: a warning is shown, the parent window is
            // raised, and the page stays because the callback is not invoked.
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

            // Check whether the channel E is licensed or not
            if (Controller.Device.IsFeatureEnabled("IsChannelELicensed") == true)
            {
                Wizard.AddMethodPath("ChannelEFlow");
            }
            else
            {
                Wizard.AddMethodPath("ChannelENotLicensedFlow");
            }

            // process all the pending I/O settings
            ItemValueCollection itemValueCollection = Controller.GetHotItems();
            // A null or empty collection skips the write and advances straight away.
            if (itemValueCollection != null && itemValueCollection.Count > 0)
            {
                // Tags this write with the DeviceReconfiguration priority.
                OperationContext operationContext = new OperationContext();
                operationContext.Priority = OperationPriority.DeviceReconfiguration;
                Controller.AsyncIO.WriteAsync(operationContext, itemValueCollection,
                                              delegate(WriteResponse writeResponse)
                                              {
                                                  // The write completes asynchronously, so a missing
                                                  // controller or device at that point ends the step
                                                  // without a callback.
                                                  if (Controller == null || Controller.Device == null)
                                                  {
                                                      _Log.Error("IODiscreteInput2Page :: OnNext : Verification value is Null");
                                                      return;
                                                  }
                                                  // A missing response is not good, so it replaces
                                                  // every queued page, including the channel E path,
                                                  // with the abort flow below.
                                                  // On success the channel E path added earlier stays
                                                  // in place, and the pending items are cleared before
                                                  // advancing.
                                                  if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                                                  {
                                                      // Button state is set and pending items cleared
                                                      // before calling back, so the cleared items are not
                                                      // written again on a later step.
                                                      Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                                                      Controller.ClearAllHotItems();
                                                      callback();
                                                      return;
                                                  }
                                                  else if (writeResponse != null && Controller != null
                                                           && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                                                  {
                                                      // Reached only for an error status for which
                                                      // HandleErrorWarningMessages returns true; the
                                                      // parent window is then brought forward.
                                                      if (Controller.ParentWindow != null)
                                                      {
                                                          IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                                          DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                                                      }
                                                  }
                                                  // Statuses that are neither good nor reported as
                                                  // errors also land here, so every unsuccessful write
                                                  // ends in the abort flow.
                                                  if (Wizard != null)
                                                  {
                                                      Wizard.RemoveAllPages();
                                                      Wizard.AddMethodPath("Process_Abort_Flow");
                                                      callback();
                                                  }
                                              }
                    );
            }
            else
            {
                // Nothing pending: the channel E path queued above is already in place, so only
                // the button state and callback remain.
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                callback();
            }
        }

        /// <summary>
        /// Base cancel handling runs first; then the custom-abort flag is set and all remaining
        /// pages give way to the cancel flow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            //Set the flag to indiate whether the user had aborted or not
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
