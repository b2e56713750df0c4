/*
 * Handles Next and Cancel on a wizard page for the second discrete output. Next refuses to
 * continue while invalid hot items exist. It then reads the DiscreteOutput2Assignment item to pick
 * the next path. An assignment of 101 queues DiscreteFS3Flow. Otherwise the IsChannelDLicensed
 * device feature picks ChannelDFlow or ChannelDNotLicensedFlow. If the controller is dirty, the
 * hot items are written first, and a response that is not good replaces the queued pages with
 * Process_Abort_Flow. Cancel resets IsMethodAborted to false and swaps only the current method
 * path for CancelFlow.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using PWin = System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class act as a controller for "I/O.Discrete Output2.Last" page.  
    /// Use below API's for customization.
    /// - OnNext and OnCancel which is called when Next and Cancel buttons are clicked respectively.
    /// - Validate Method
    /// - Enter and Exit methods which are called during page load and unload
    ///</summary>
    internal class IODiscreteOutput2Page : MethodPage
    {
        #region /* Constructor */

        /// <summary>
        /// Stores the logger in _Log as well as passing it to the base page, so the write handler
        /// can log.
        /// </summary>
        public IODiscreteOutput2Page(ILogger logger): base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region /* Override Functions */
        /// <summary>
        /// Early returns do not invoke callback. Only the clean branch or the write handler hands
        /// control back.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Controller and its Device are needed for the checks and the feature lookup below, so
            // a missing one ends Next after logging.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IODiscreteOutput2Page :: OnNext :Verification value is Null");
                return;
            }

            // Blocks Next while any hot item is invalid. It shows the input-mask warning, raises
            // the parent window and leaves every button except Next enabled.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.All & ~MethodPageButtonState.Next);
                return;
            }

            // The assignment item decides the path. If it is missing, Next ends after logging,
            // without queuing anything or invoking callback.
            var DiscreteOutput2AssignemtItem = Controller.GetItem("DiscreteOutput2Assignment");
            if (DiscreteOutput2AssignemtItem == null)
            {
                _Log.Error("IODiscreteOutput2Page :: OnNext : DiscreteOutput2Assignment value is Null");
                return;
            }
            // Convert.ToInt16 accepts any convertible boxed value, so 101 or the string "101" both
            // match. A null Value converts to 0 and falls to the licence check. A non-numeric
            // string throws FormatException, and a value outside the short range throws
            // OverflowException.
            if(Convert.ToInt16(DiscreteOutput2AssignemtItem.Value)== 101)
            {
                Wizard.AddMethodPath("DiscreteFS3Flow");
            }
            else if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
                Wizard.AddMethodPath("ChannelDFlow");
            else
                Wizard.AddMethodPath("ChannelDNotLicensedFlow");

            // The path is queued before this test, so both the write and the no-write branch
            // continue on it.
            if (Controller.IsDirty)
            {
                // The write completes later at above-normal priority. The handler below decides
                // between continuing and aborting.
                Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.AboveNormal
                                                     , (writeCompleted) =>
                                                     {
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("IODiscreteOutput2Page :: OnNext :Verification value is Null");
                            return;
                        }

                        // A null response fails this test and takes the abort branch, as does any
                        // status that is not good.
                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                            {
                            Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                            // Hot items are cleared only once the device has accepted them.
                            Controller.ClearAllHotItems();
                            callback();
                        }
                            else
                            {
                                // Error-status responses go to HandleErrorWarningMessages. The
                                // parent window is raised only when that returns true.
                                if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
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
                // No write is needed, so the wizard continues on the path chosen above, and the
                // buttons are enabled after callback returns.
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
            }
        }

        /// <summary>
        /// Unlike the custom-abort pages, this clears IsMethodAborted and removes only the current
        /// method path before adding CancelFlow.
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
    } //End of Class
} //End of NameSpace
