/*
 * Records which frequency output 2 scaling method the user picked and routes the wizard to the
 * matching scaling flow. Three boolean items act as choices: FreqFlow maps to 0, PulseUnit to 1
 * and UnitPulses to 2. They are checked in that order, so the first true one wins. The chosen
 * number is written to FrequencyOutputScalingMethod. After the write answers, the page calls
 * callback, then resets all three choices to false and clears hot items, so a later visit starts
 * with no selection.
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
    /// This class is used to handle Option selection related process for IO Frequency Output :
    /// FO2 Scaling
    /// </summary>
    internal class IOFO2ScalingMethodOptionPage : MethodPage {
        #region Constructor(s)

        public IOFO2ScalingMethodOptionPage(ILogger logger)
            : base(logger) {
            _Log = logger;
        }

        #endregion

        public override void OnNext(LoadNextCallback callback) {
            // Without a controller and a device, the page logs and returns without callback.
            if (Controller == null || Controller.Device == null) {
                _Log.Error("IOFO2ScalingMethodOptionPage :: OnNext : Verification value is Null");
                return;
            }
            // If none of the three choices is true, method stays 0 and no path is added, but 0 is
            // still written to the device.
            UInt16 method = 0;
            // The collection comes from the WidgetController rather than GetItem. It is captured
            // here and reused in the completion handler to reset the choices.
            DataItemCollection dataCollection = (Controller as WidgetController).BindableItemCollection;
            // A null collection returns silently, without logging and without callback.
            if (dataCollection == null) {
                return;
            }
            DataItem scalingMethodItem = dataCollection["FrequencyOutputScalingMethod"] as DataItem;
            // A missing scaling method item logs and returns before anything is written.
            if (scalingMethodItem == null) {
                _Log.Error("IOFO2ScalingMethodOptionPage :: OnNext : FrequencyOutputScalingMethod value is Null");
                return;
            }
            // Each choice is tested only if the collection contains it, and its UserValue is read
            // with Convert.ToBoolean. For example, FreqFlow false and PulseUnit true give method 1
            // and IOFO2ScalingPulseUnitFlow.
            if (dataCollection.Contains("FreqFlow") && Convert.ToBoolean(dataCollection["FreqFlow"].UserValue)) {
                method = 0;
                Wizard.AddMethodPath("IOFO2ScalingFrequencyFlow");
            }
            else if (dataCollection.Contains("PulseUnit") && Convert.ToBoolean(dataCollection["PulseUnit"].UserValue)) {
                method = 1;
                Wizard.AddMethodPath("IOFO2ScalingPulseUnitFlow");
            }
            else if (dataCollection.Contains("UnitPulses") && Convert.ToBoolean(dataCollection["UnitPulses"].UserValue)) {
                method = 2;
                Wizard.AddMethodPath("IOFO2ScalingUnitPulseFlow");
            }
            ItemValueCollection writeCollection = new ItemValueCollection();
            // The key is the item's own Name, paired with the number chosen above.
            writeCollection.Add(new ItemValue(scalingMethodItem.Name, method));
            // This write uses a default OperationContext, with no priority set.
            Controller.AsyncIO.WriteAsync(new OperationContext(), writeCollection, writeCompleted => {
                // A missing response, controller or ResultCollection returns before callback and
                // before the choices are reset.
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null) {
                    _Log.Error("IOFO2ScalingMethodOptionPage :: OnNext : ResultCollection value is Null");
                    return;
                }
                // On a good status, hot items are cleared and the path added above stays in place.
                if (StatusCode.IsGood(writeCompleted.Status)) {
                    base.Controller.ClearAllHotItems();
                }
                else {
                    // Device messages are shown only for an error status. When they are handled,
                    // the parent window is brought to the front.
                    if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status)) {
                        if (Controller.HandleErrorWarningMessages(writeCompleted)) {
                            if (Controller.ParentWindow != null) {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                    }
                    if (Wizard != null) {
                        // On failure, Leave runs on this page before the pages are replaced by
                        // Process_Abort_Flow.
                        base.Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // callback runs on both success and failure, before the three choices are set back
                // to false.
                callback();
                if (dataCollection.Contains("FreqFlow")) {
                    dataCollection["FreqFlow"].UserValue = false;
                }
                if (dataCollection.Contains("PulseUnit")) {
                    dataCollection["PulseUnit"].UserValue = false;
                }
                if (dataCollection.Contains("UnitPulses")) {
                    dataCollection["UnitPulses"].UserValue = false;
                }
                // Hot items are cleared once more after the choices are reset.
                base.Controller.ClearAllHotItems();
            });
        }

        /// <summary>
        /// This method is used to handle OnCancel event
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            // The base handler runs, IsMethodAborted is cleared and the current path is swapped
            // for CancelFlow before callback.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
