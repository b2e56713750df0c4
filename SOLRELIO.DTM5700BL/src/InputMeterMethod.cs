using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class navigates to the Input meter method 
    /// </summary>
    internal class InputMeterMethod : MethodPage
    {
        /// <summary>
        /// Initialize the class object
        /// </summary>
        public InputMeterMethod(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>    
        /// Reads the measured input current and shows it on the page.
        /// </summary>
        public override void Enter()
        {
            // Without a controller the page returns before disabling the buttons, so they keep
            // whatever state the wizard left them in.
            if (Controller == null)
            {
                _Log.Error("InputMeterMethod :: Enter : Verification value is Null");
                return;
            }

            // Buttons stay disabled until the read completes; a failed read or a missing value
            // re-enables them, while other early returns in the callback leave them disabled.
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);

            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("mAIActualCurrentBeingMeasured"));
            Controller.AsyncIO.ReadAsync(new OperationContext(), readItems, delegate (ReadResponse readResponse)
            {
                // The read completes asynchronously, so the controller may have been torn down by
                // the time the callback runs; it is checked again here.
                if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                {
                    _Log.Error("InputMeterMethod  :: Enter : Controller is Null");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error("InputMeterMethod  :: Enter : Read is Failed");
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                    return;
                }

                if (readResponse.ResultCollection.Contains("mAIActualCurrentBeingMeasured") && readResponse.ResultCollection["mAIActualCurrentBeingMeasured"].Value != null)
                {
                    float val;
                    // The value is converted via its string form, so any boxed numeric or numeric
                    // text is accepted; a non-numeric value logs and leaves the label unchanged.
                    if (!float.TryParse(readResponse.ResultCollection["mAIActualCurrentBeingMeasured"].Value.ToString(), out val))
                    {
                        _Log.Error(string.Format("InputMeterMethod :: Enter : Failed to Convert the Value {0}", readResponse.ResultCollection["mAIActualCurrentBeingMeasured"].Value));
                        return;
                    }

                    // Formatting a float never yields null or empty, so only the resource string
                    // can fail the following check.
                    string Current = string.Format("{0}", val);
                    string content = Controller.ResourceProvider.GetString("Input_meter");
                    if (string.IsNullOrEmpty(Current) || string.IsNullOrEmpty(content))
                    {
                        _Log.Error("InputMeterMethod :: Enter : String value is Null");
                        return;
                    }

                    // The resource text is a format string with the current in placeholder {0};
                    // for example, a template of "Input: {0} mA" with 20.01 gives "Input: 20.01
                    // mA".
                    string text = string.Format(content, Current);

                    IControl inputMeterControl = Controller.GetControl("Inputmeter");
                    if (inputMeterControl == null)
                    {
                        _Log.Error("InputMeterMethod :: SubscribeWidgetParameters : Inputmeter value is Null");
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
        /// Called when the CancelButton was pressed by the user.
        /// </summary>
        /// <param name="callback">Callback after this method completed</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Cancel replaces the remaining pages with the cancel flow instead of continuing the
            // method.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
