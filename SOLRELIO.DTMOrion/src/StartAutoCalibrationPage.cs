/*
 * Starts a device calibration when Next is pressed and moves the wizard on only after the device
 * answers. OnNext stores the wizard's callback, disables the buttons and writes 208 to
 * "StartCalibration". On success the write callback shows the in-progress message, hides three
 * text blocks and calls the stored callback. Otherwise it replaces the pages with the problem
 * detected flow and then calls it. The stored callback is the shared state that links OnNext to
 * the asynchronous response.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    class StartAutoCalibrationPage : MethodPage
    {
        /// <summary>
        /// Holds the callback from the latest OnNext. The write response uses it because the
        /// response arrives after OnNext has returned.
        /// </summary>
        LoadNextCallback _Callback;
        public StartAutoCalibrationPage(ILogger logger) : base(logger)
        {
            System.Diagnostics.Debug.WriteLine("StartAutoCalibrationPage");
        }

        public override void OnNext(LoadNextCallback callback)
        {
            System.Diagnostics.Debug.WriteLine("StartAutoCalibrationPage :: OnNext: <<<");
            // Need to save this for later to continue the method
            _Callback = callback;
            // now call a function that can async call back to complete method
            Wizard.SetButtonState(MethodPageButtonState.Disable);
            StartZerocalibration();
        }

        /// <summary>
        /// Checks neither the input mask nor IsDirty; it always sends the one fixed value at
        /// priority 1.
        /// </summary>
        private void StartZerocalibration()
        {
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("StartCalibration", 208));

            IAsyncIO asyncIO = Controller.AsyncIO;
            OperationContext opContext = new OperationContext();
            opContext.Priority = 1;
            asyncIO.WriteAsync(opContext, items, new Client.DeviceWriteCallback((Client.WriteResponse writeResponse) =>
            {
                // A response without a result collection returns here without calling the stored
                // callback, so the page stays with its buttons disabled.
                if (Controller == null || Controller.Device == null || writeResponse == null ||
                    writeResponse.ResultCollection == null)
                    return;

                System.Diagnostics.Debug.WriteLine("StartAutoCalibrationPage :: OnNext StartZeroCalibration");
                // A good status shows the progress text. An error status also shows the error
                // messages, and any other status skips them. Both non-good cases end in the
                // problem detected flow.
                if (StatusCode.IsGood(writeResponse.Status))
                {
                    System.Diagnostics.Debug.WriteLine(
                        "StartAutoCalibrationPage :: OnNext StatusCode isgood- StartZeroCalibration");
                    _Log.Debug(
                        "StartAutoCalibrationPage :: StartZerocalibration : Write is sucessfull");

                    // Lets Display now the Wait Message
                    _Log.Debug(
                        "StartAutoCalibrationPage :: StartZerocalibration : calibration In Progress ...");

                    StaticTextBlock progressTextBlock =
                        Controller.GetControl("ThirdPageMessage1") as StaticTextBlock;
                    progressTextBlock?.SetLabelText(Controller.ResourceProvider.GetString("res_ZeroProgressPage"));

                    // These three text blocks are collapsed so only the progress message stays
                    // visible, and a missing one is skipped.
                    string[] srclayoutElements = {"ThirdPageMessage2", "ThirdPageMessage3", "ThirdPageMessage4"};
                    foreach (string vLName in srclayoutElements)
                    {
                        StaticTextBlock vlLayoutElemt = Controller.GetControl(vLName) as StaticTextBlock;
                        if (vlLayoutElemt != null)
                            vlLayoutElemt.Visibility = Visibility.Collapsed;
                    }

                    // Lets call the callback method now to get to the next page
                    _Callback();
                    // The return keeps the success path away from the problem detected flow below.
                    return;
                }
                else if (StatusCode.IsError(writeResponse.Status))
                {
                    System.Diagnostics.Debug.WriteLine(
                        "StartAutoCalibrationPage :: OnNext StatusCode isError -StartZeroCalibration");
                    _Log.Debug(
                        "StartAutoCalibrationPage :: StartZerocalibration : : Write is failed");
                    bool result = Controller.HandleErrorWarningMessages(writeResponse);
                    if (result && Controller.ParentWindow != null)
                    {
                        System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                    }
                }

                if (Wizard != null)
                {
                    // The pages are replaced and IsCustomMethodAbort is set before the stored
                    // callback moves the wizard into the problem detected flow. With no wizard the
                    // callback is not called.
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;
                    //addProblemdetectedflow
                    Wizard.AddMethodPath("Problemdetectedflow");
                    _Callback();
                }
            }));
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.RemoveAllPages();
            Wizard.IsCustomMethodAbort = true;
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
