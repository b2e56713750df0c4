/*
 * Decides where the wizard goes after the Channel C discrete output 2 page, using the
 * DiscreteOutput2Assignment item and the Channel D license. The value 101 leads to a discrete FS
 * flow. Any other value leads to ChannelDFlow or ChannelDNotLicensedFlow, depending on the license
 * feature. If the controller holds edited hot items, they are written first and callback runs when
 * the write completes. Otherwise all pages are cleared, the path is chosen again and callback runs
 * at once.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL {
    /// <summary>
    /// This class is used to handle process related to DiscreteOutput2. 
    /// </summary>
    internal class ChannelCDiscreteOutput2Page : MethodPage {
        #region Constructor(s)

        public ChannelCDiscreteOutput2Page(ILogger logger)
            : base(logger) {
            _Log = logger;
        }

        #endregion

        /// <summary>
        /// This method handles OnNext event. 
        /// </summary>
        /// <param name="callback"> a LoadNextCallBack delegate method </param>
        public override void OnNext(LoadNextCallback callback) {
            // If any of these objects is missing, the method logs and returns without callback,
            // leaving the wizard on this page.
            if (Controller == null || Controller.Device == null || Wizard == null) {
                _Log.Error("ChannelCDiscreteOutput2Page :: OnNext : Verification value is Null");
                return;
            }
            // This first choice adds a path without clearing any pages. If the item or its value
            // is null, no path is added here.
            DataItem discreteOutput2 = Controller.GetItem("DiscreteOutput2Assignment");
            if (discreteOutput2 != null && discreteOutput2.Value != null) {
                // Convert.ToInt16 turns the stored value into a number. For example, a stored 101
                // selects DiscreteFSChannelCFlow, and any other value falls through to the license
                // check.
                if (Convert.ToInt16(discreteOutput2.Value) == 101) {
                    Wizard.AddMethodPath("DiscreteFSChannelCFlow");
                }
                else if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed")) {
                    Wizard.AddMethodPath("ChannelDFlow");
                }
                else {
                    Wizard.AddMethodPath("ChannelDNotLicensedFlow");
                }
            }
            // IsDirty means there are hot items to write. WriteHotItemsAsync is called with 1, and
            // navigation waits for its completion.
            if (Controller.IsDirty) {
                Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted => {
                    if (Wizard == null) {
                        _Log.Error("DiscreteOutput2Page :: OnNext : Wizard is NULL");
                        return;
                    }
                    // On a good status, Next is enabled and the hot items are cleared before
                    // callback, so the written edits do not stay pending.
                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status)) {
                        Wizard.SetButtonState(MethodPageButtonState.Next);
                        base.Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    // Messages are shown only for an error status. When HandleErrorWarningMessages
                    // returns true, the parent window is brought to the front.
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)) {
                        if (Controller.HandleErrorWarningMessages(writeCompleted)) {
                            if (Controller.ParentWindow != null) {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                    }
                    // Any status that is not good ends here: the pages are replaced by
                    // Process_Abort_Flow and callback runs.
                    if (Wizard != null) {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                    callback();
                    return;
                });
            }
            else {
                // With nothing to write, the assignment is read again. Each branch clears all
                // pages before adding its path, so only the newly chosen path remains. Here 101
                // leads to DiscreteFS3Flow instead of DiscreteFSChannelCFlow.
                DataItem discreteOutput2Method = Controller.GetItem("DiscreteOutput2Assignment");
                if (discreteOutput2Method != null && discreteOutput2Method.Value != null) {
                    if (Convert.ToInt16(discreteOutput2Method.Value) == 101) {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("DiscreteFS3Flow");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed")) {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("ChannelDFlow");
                    }
                    else {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("ChannelDNotLicensedFlow");
                    }
                }
                else {
                    // A missing assignment item or value routes the wizard to Process_Abort_Flow.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                }
                // In this branch callback runs before Next is re-enabled.
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next);
            }
        }
    }
}
