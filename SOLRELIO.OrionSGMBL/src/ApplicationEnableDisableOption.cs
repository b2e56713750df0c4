/*
 * Chooses the next wizard path from the feature selection that is set, or writes both feature
 * flags off. OnNext checks three items in order: petroleum, then concentration, then the none
 * option. It acts on the first item whose user value converts to true. The two feature branches
 * add their flow and invoke the callback at once. The none branch hands off to DisableFeatures,
 * which invokes the stored _Callback only after its asynchronous write completes.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    internal class ApplicationEnableDisableOption : MethodPage
    {
        /// <summary>
        /// Kept so the write completion in DisableFeatures can resume the wizard; it stays null
        /// until OnNext has run.
        /// </summary>
        private LoadNextCallback _Callback;

        public ApplicationEnableDisableOption(ILogger logger) : base(logger)
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Stored before the guard so a later DisableFeatures completion invokes the callback
            // of the most recent OnNext.
            _Callback = callback;

            if (Controller == null || Controller.Device == null)
                return;

            Wizard.SetButtonState(MethodPageButtonState.Back);
            Wizard.SetButtonState(MethodPageButtonState.Cancel);

            var variableList = new string[] { "PetroleumMeasurementFeature_Hart_SCREEN",
                "ConcentrationMeasurementFeature_Hart_SCREEN",
                "PrimaryNone"};

            // Array order sets precedence: if both petroleum and concentration are true, only
            // PMFeatureFlow is added. If no item converts to true, the loop ends and the callback
            // is never invoked.
            foreach (var variable in variableList)
            {
                var item = Controller.GetItem(variable);

                if (item != null && variable == "PetroleumMeasurementFeature_Hart_SCREEN" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("PMFeatureFlow");
                    Controller.ClearAllHotItems();
                    callback();
                    return;
                }
                else if (item != null && variable == "PrimaryNone" && Convert.ToBoolean(item.UserValue))
                {
                    // No callback here, because DisableFeatures invokes _Callback when its write
                    // finishes.
                    DisableFeatures();
                    return;
                }
                else if (item != null && variable == "ConcentrationMeasurementFeature_Hart_SCREEN" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("CMFeatureFlow");
                    Controller.ClearAllHotItems();
                    callback();
                    return;
                }
            }
        }

        /// <summary>
        /// Writes false to both feature items in one request. Requires OnNext to have set
        /// _Callback, since both the good and the failed branch end by invoking it.
        /// </summary>
        public void DisableFeatures()
        {
            if (Controller == null || Controller.Device == null)
                return;

            var valuesToWrite = new ItemValueCollection();
            valuesToWrite.Add(new ItemValue("PetroleumMeasurementFeature_Hart", false));
            valuesToWrite.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", false));

            Controller.AsyncIO.WriteAsync(new OperationContext(), valuesToWrite, (writecompleted) =>
            {
                // Returning here skips _Callback, so the wizard is not advanced when the device is
                // gone or the response is empty.
                if (Controller == null || Controller.Device == null || writecompleted == null || writecompleted.ResultCollection == null)
                    return;

                if (SOLRELIO.Common.StatusCode.IsGood(writecompleted.Status))
                {
                    _Log.Debug("ApplicationEnableDisableOption :: DisableFeatures : Write is sucessfull");
                    Wizard.AddMethodPath("exitFlow");
                    Controller.ClearAllHotItems();
                    Wizard.SetButtonState(MethodPageButtonState.Next);
                }
                else if (!SOLRELIO.Common.StatusCode.IsGood(writecompleted.Status))
                {
                    _Log.Debug("ApplicationEnableDisableOption :: DisableFeatures : Write is failed");
                    if (Controller.HandleErrorWarningMessages(writecompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                    }
                    // Replacing every queued page with Process_Abort_Flow makes the callback below
                    // continue into the abort path instead of exitFlow.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                _Callback();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
