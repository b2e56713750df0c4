/*
 * Handles the frequency input 1 page, where SetFrequencyInputScaling chooses between going on to
 * Channel E and configuring FO4 scaling. Enter sets that item to false. OnNext first refuses to
 * move on while any hot item is invalid. When scaling is set and Channel E is licensed, it writes
 * FrequencyInputUnitCode and FrequencyInputKFactor and goes to ChannelEFlow from that write's
 * completion. Otherwise it adds ChannelENotLicensedFlow or FO4ScalingMethodOptionFlow. Any
 * remaining dirty hot items are then written in a second write, whose completion also calls
 * callback.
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
    /// This class is used to handle set frequency input configuration flow
    /// </summary>
    internal class IOSetFreq1InputPage : MethodPage {
        #region Constructor(s)

        public IOSetFreq1InputPage(ILogger logger)
            : base(logger) {
            _Log = logger;
        }
        #endregion

        public override void Enter() {
            // base.Enter runs first. A missing controller only logs, and the item keeps its value.
            base.Enter();
            if (Controller == null) {
                _Log.Error("IOSetFreq1InputPage :: Enter : verification is Failed");
                return;
            }
            DataItem setInputScaling = Controller.GetItem("SetFrequencyInputScaling");
            if (setInputScaling != null) {
                // The item is reset to false each time Enter runs.
                setInputScaling.SetValue(false);
            }
            else {
                _Log.Error("IOSetFreq1InputPage :: Enter : SetFrequencyInputScaling  value is Null");
            }
        }

        public override void OnNext(LoadNextCallback callback) {

            // Without a controller and a device, the method logs and returns without callback.
            if (Controller == null || Controller.Device == null) {
                _Log.Error("IOSetFreq1InputPage :: OnNext : Verification value is Null");
                return;
            }
            if (Controller.IsInValidHotItemsExist())  {
                // Invalid hot items show the res_CharacterDoesNotMatchInputMask dialog with a
                // single OK button. The parent window is then brought forward and Next is
                // re-enabled, and the method returns without callback, so the wizard stays on this
                // page.
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                    "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null) {
                    IntPtr handle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }
            DataItem setInputScaling = Controller.GetItem("SetFrequencyInputScaling");
            // A missing SetFrequencyInputScaling item logs and returns without callback.
            if (setInputScaling == null) {
                _Log.Error("IOSetFreq1InputPage :: OnNext : SetFrequencyInputScaling  value is Null");
                return;
            }
            _Log.Debug("IOSetFreq1InputPage :: OnNext :Failed to get SetFrequencyInputScaling value");
            // The value is read with Convert.ToBoolean. True leads to the Channel E branches, and
            // false adds FO4ScalingMethodOptionFlow.
            if (Convert.ToBoolean(setInputScaling.Value)) {
                if (Controller.Device.IsFeatureEnabled("IsChannelELicensed")) {
                    // This write carries only the unit code and K factor, each taken from its
                    // item's UserValue, and runs with priority 1.
                    ItemValueCollection writeCollection = new ItemValueCollection();
                    DataItem unitCode = Controller.GetItem("FrequencyInputUnitCode");
                    DataItem kFactor = Controller.GetItem("FrequencyInputKFactor");
                    writeCollection.Add(new ItemValue(unitCode.Name, unitCode.UserValue));
                    writeCollection.Add(new ItemValue(kFactor.Name, kFactor.UserValue));
                    Controller.AsyncIO.WriteAsync(new OperationContext {
                        Priority = 1
                    }, writeCollection, writeCompleted => {
                        // Success needs a good status, a controller and a Wizard. All pages are
                        // then replaced by ChannelEFlow before callback.
                        if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status) && Wizard != null) {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("ChannelEFlow");
                            callback();
                        }
                        else {
                            // Abort and callback happen here only for an error status. A null
                            // response, or a status that is neither good nor error, ends this
                            // handler without callback.
                            if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)) {
                                if (Controller.HandleErrorWarningMessages(writeCompleted)) {
                                    if (Controller.ParentWindow != null) {
                                        IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTMPopupWindow.SetForegroundWindow(handle);
                                    }
                                }
                                if (Wizard != null) {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                    callback();
                                }
                            }
                        }
                        return;
                    });
                    // ClearAllHotItems runs right after WriteAsync is started, not when it
                    // completes, so the IsDirty check below runs after the clear.
                    Controller.ClearAllHotItems();
                }
                else {
                    // Without a Channel E license only this path is added, and the unit code and K
                    // factor are not written.
                    Wizard.AddMethodPath("ChannelENotLicensedFlow");
                }
            }
            else {
                Wizard.AddMethodPath("FO4ScalingMethodOptionFlow");
            }
            if (Controller.IsDirty) {
                // The remaining hot items are written with 0 as the first argument, while the
                // Channel C page passes 1. On a good status, callback runs with whatever path was
                // added above.
                Controller.AsyncIO.WriteHotItemsAsync(0, writeCompleted => {
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status)) {
                        callback();
                    }
                    else {
                        // Messages are shown only for an error status. When they are handled, the
                        // parent window is brought to the front.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status)) {
                            if (Controller.HandleErrorWarningMessages(writeCompleted)) {
                                if (Controller.ParentWindow != null) {
                                    IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(handle);
                                }
                            }
                        }
                        if (Wizard != null) {
                            // Any status that is not good replaces the pages with
                            // Process_Abort_Flow, but only if Wizard still exists.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                    return;
                });
            }
            else {
                // When nothing is dirty, callback runs here only when scaling is false.
                if (!Convert.ToBoolean(setInputScaling.Value)) {
                    callback();
                }
            }
        }

        /// <summary>
        /// This method is used to handle OnCancel event
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            // Cancel sets IsCustomMethodAbort, removes every page and adds CancelFlow before
            // callback.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
