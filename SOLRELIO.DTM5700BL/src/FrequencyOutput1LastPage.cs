/*
 * Handles the Next and Cancel buttons of a wizard page. Next refuses to advance while the
 * controller reports invalid hot items. Otherwise it writes the hot items to the device when the
 * controller is dirty, and then replaces the wizard's queued pages with FrequencyOutput1BFlow. A
 * response that is not good leads instead to Process_Abort_Flow, after error statuses have gone to
 * the controller's message handler. Cancel flags a custom abort and queues CancelFlow. Each branch
 * that continues queues its path before it invokes the wizard callback.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class act as a controller for "I/O.Frequency Output1.Last page" page.  
    /// Use below API's for customization.
    /// - OnNext and OnCancel which is called when Next and Cancel buttons are clicked respectively.
    /// - Validate Method
    /// - Enter and Exit methods which are called during page load and unload
    ///</summary>
    internal class FrequencyOutput1LastPage : MethodPage
    {
        #region /* Constructor */

        /// <summary>
        /// Stores the logger in _Log as well as passing it to the base page, so the asynchronous
        /// write handler can log through it.
        /// </summary>
        public FrequencyOutput1LastPage(ILogger logger): base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region /* Override Functions */

        /// <summary>
        /// Every guard that fails returns without invoking callback. Only the write handler or the
        /// clean branch hands control back to the wizard.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Controller, its Device and Wizard are all dereferenced below, so if any is missing
            // the method only logs an error and stops.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("IOmAOutput3Page :: OnNext : Verification value is Null");
                return;
            }

            // Invalid hot items block the write. The user is warned with the input-mask resource
            // message, and the parent window is raised.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    // Brings the parent window back to the front once the dialog call returns.
                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                // All & ~Next clears only the Next flag, so every other button flag stays set.
                Wizard.SetButtonState(MethodPageButtonState.All & ~MethodPageButtonState.Next);
                return;
            }

          // The device is written only when the controller is dirty. A clean controller goes
          // straight to the FrequencyOutput1BFlow path.
          if (Controller.IsDirty)
            {
                // The write completes later, so callback is invoked from the handler rather than
                // before OnNext returns. That is why Controller and Device are checked again
                // inside it.
                Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.AboveNormal
                                                    , (writeResponse) =>
                                                    {
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("IOmAOutput3Page :: OnNext : Verification value is Null");
                            return;
                        }
                        // A null response is not good, so it takes the abort branch below.
                        if (writeResponse != null && Controller != null && StatusCode.IsGood(writeResponse.Status))
                        {    
                            // Hot items are cleared only after a good write. The abort branch
                            // leaves them as they are.
                            Controller.ClearAllHotItems();
                            if (Wizard != null)
                            {
                                // The queued pages are removed before FrequencyOutput1BFlow is
                                // added, so the new path is not stacked on earlier ones.
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("FrequencyOutput1BFlow");
                                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                                callback();
                            }
                        } 
                        else
                            {
                                // The && chain calls HandleErrorWarningMessages only for a
                                // non-null response with an error status. The window is raised
                                // only when that call returns true. A status that is neither good
                                // nor error still reaches the abort flow.
                                if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                                {
                                    if (Controller.ParentWindow != null)
                                    {
                                        var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTMPopupWindow.SetForegroundWindow(handle);
                                    }
                                }
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                    callback();
                                }
                            }
                    }
                );
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                if (Wizard != null)
                {
                    // Same routing as after a good write, but no device write happens and the hot
                    // items are not cleared.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("FrequencyOutput1BFlow");
                    Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                    callback();
                }
            }
        }

        /// <summary>
        /// Calls the base handler first. It then flags the abort as custom and replaces the queued
        /// pages with CancelFlow before invoking callback.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    } //End of Class

    #endregion

}
