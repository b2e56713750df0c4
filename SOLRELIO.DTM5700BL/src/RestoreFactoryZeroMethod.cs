using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// class is used to write the corresponding values to restore factory Zero
    /// </summary>
    class RestoreFactoryZeroMethod : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public RestoreFactoryZeroMethod(ILogger logger)
            : base(logger)
        {
            // _Log is assigned again after the base constructor has received it.
            _Log = logger;
        }

        /// <summary>
        /// Method is used to check whether the method path has ended or not and in process
        /// </summary>
        /// <param name="callback">callback</param>
        public override void OnNext(LoadNextCallback callback)
        {

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RestoreFactoryZeroMethod :: OnNext : Verification value is NULL.");
                return;
            }

            // Finish is offered while the write is pending; the callback changes the buttons again
            // when it returns.
            Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndEnableFinish);

            ItemValueCollection _DiagCodeItem = new ItemValueCollection();
            // DiagnosticCode 11 is the command written to the device; the page sends nothing else.
            _DiagCodeItem.Add(new ItemValue("DiagnosticCode", 11));

            //AsyncWrite to device
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, _DiagCodeItem,
                delegate(WriteResponse writeResponse)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("RestoreFactoryZeroMethod :: OnNext : Verification value is NULL.");
                        return;
                    }

                    // The buttons are set the same way for every outcome before branching.
                    Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);

                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        _Log.Info("RestoreFactoryZeroMethod :: OnNext :Write value is Successful");
                        // Success adds "MethodCompleteationFlow"; error and unknown statuses both
                        // go to "CompleteationFlow". The path names differ only by their prefix.
                        Wizard.AddMethodPath("MethodCompleteationFlow");
                        callback();
                    }
                    //Error or exception has ocurred while writing
                    else if (writeResponse != null && Controller != null &&
                        StatusCode.IsError(writeResponse.Status))
                    {
                        // The error dialog result is ignored; the flow always continues.
                        Controller.HandleErrorWarningMessages(writeResponse);
                        Wizard.AddMethodPath("CompleteationFlow");
                        callback();
                    }
                    else
                    {
                        Wizard.AddMethodPath("CompleteationFlow");
                        callback();
                    }
                });
        }

        /// <summary>
        /// Method calls when cancel button is clicked
        /// </summary>
        /// <param name="callback">cancel callback</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The base handler runs first, then the path is replaced with "CancelFlow".
            base.OnCancel(callback);
            //Overrides the base class API and process when Cancel button is Pressed
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
