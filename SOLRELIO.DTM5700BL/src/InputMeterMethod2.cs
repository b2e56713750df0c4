using System;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Second meter page shown during the trim; it displays the measured current and continues to
    /// the trim completed flow.
    /// </summary>
    internal class InputMeterMethod2 : MethodPage
    {
        /// <summary>
        /// Initialize the class object
        /// </summary>
        public InputMeterMethod2(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>    
        /// Reads the measured input current and shows it on the page.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                _Log.Error("InputMeterMethod2 :: Enter : Verification value is Null");
                return;
            }

            // Buttons stay disabled until the read completes; a failed read or a missing value
            // re-enables them, while other early returns in the callback leave them disabled.
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);

            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("mAIActualCurrentBeingMeasured"));
            Controller.AsyncIO.ReadAsync(new OperationContext(), readItems, delegate (ReadResponse readResponse)
            {
                // The callback runs after the async read, when the controller may already be gone.
                if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                {
                    _Log.Error("InputMeterMethod2  :: Enter : Controller is Null");
                    return;
                }

                // Unlike the first meter page, a null response or result collection is caught here
                // before the status is read.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("InputMeterMethod2  :: Enter : readResponse or readResponse.ResultCollection is Null");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error("InputMeterMethod2  :: Enter : Read is Failed");
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                    return;
                }

                if (readResponse.ResultCollection.Contains("mAIActualCurrentBeingMeasured") && readResponse.ResultCollection["mAIActualCurrentBeingMeasured"].Value != null)
                {
                    float val;
                    // Conversion goes through ToString so both numeric and text values parse; a
                    // failure logs and leaves the label as it was.
                    if (!float.TryParse(readResponse.ResultCollection["mAIActualCurrentBeingMeasured"].Value.ToString(), out val))
                    {
                        _Log.Error(string.Format("InputMeterMethod2 :: Enter : Failed to Convert the Value {0}", readResponse.ResultCollection["mAIActualCurrentBeingMeasured"].Value));
                        return;
                    }

                    string Current = string.Format("{0}", val);
                    string content = Controller.ResourceProvider.GetString("Input_meter");
                    if (string.IsNullOrEmpty(Current) || string.IsNullOrEmpty(content))
                    {
                        _Log.Error("InputMeterMethod2 :: Enter : String value is Null");
                        return;
                    }

                    // The localized template takes the current as {0}; for example, "Measured {0}
                    // mA" with 4.02 gives "Measured 4.02 mA".
                    string text = string.Format(content, Current);

                    IControl inputMeterControl = Controller.GetControl("Inputmeter");
                    if (inputMeterControl == null)
                    {
                        _Log.Error("InputMeterMethod2 :: SubscribeWidgetParameters : Inputmeter value is Null");
                        return;
                    }
                    else
                    {
                        StaticTextBlock inputMeterText = inputMeterControl as StaticTextBlock;
                        if (inputMeterText != null && !string.IsNullOrEmpty(text))
                        {
                            inputMeterText.SetLabelText(text);
                        }
                    }
                }

                // Reached once the value was present, parsed and shown, or when the result lacks
                // the item; the early returns inside the value branch leave the buttons disabled.
                Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
            });
        }

        /// <summary>
        /// Called when the NextButton was pressed by the user
        /// Moves on to the trim completed flow.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("InputMeterMethod2 :: OnNext : Verification value is Null");
                return;
            }

            // Next does no device write; it only appends the completed flow and advances.
            Wizard.AddMethodPath("InputrimCompletedFlow");
            callback();
        }

        /// <summary>
        /// Called when the CancelButton was pressed by the user.
        /// </summary>
        /// <param name="callback">Callback after this method completed</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
