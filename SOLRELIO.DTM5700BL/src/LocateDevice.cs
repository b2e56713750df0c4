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
    /// This class handles Device Flash flow
    /// </summary>
    internal class LocateDevice : MethodPage {
        #region Constructor(s)
        
        public LocateDevice(ILogger logger) : base(logger) {
            _Log = logger;
        }

        #endregion

        /// <summary>
        /// This method handles the Device Flash service request
        /// </summary>
        /// <param name="callback"> a LoadNextCallBack delegate method </param>
        public override void OnNext(LoadNextCallback callback) {
            // Reads the "LocateDevice" item to run the device flash. The result only decides
            // whether to log success or abort.
            if (Controller == null || Controller.Device == null) {
                _Log.Error("LocateDevice :: OnNext : value is Null");
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("LocateDevice"));
            // The read is tagged with the controller's session ID. No priority is set here, unlike
            // the writes on the other pages.
            Controller.AsyncIO.ReadAsync(new OperationContext { SessionID = Controller.SessionID }, itemCollection,
                readResponse => {
                    if (Controller == null || Controller.Device == null) {
                        _Log.Error("LocateDevice :: OnNext : value is Null");
                        return;
                    }
                    if (readResponse != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection != null
                        && readResponse.ResultCollection.Contains("LocateDevice")) {
                        _Log.Info("LocateDevice :: OnNext : LocateDevice is successful");
                    }
                    else {
                        // Controller was already checked above, so this check cannot fail.
                        if (Controller == null) {
                            _Log.Error("LocateDevice :: OnNext : value is Null");
                            return;
                        }
                        if (Controller.HandleErrorWarningMessages(readResponse)) {
                            if (Controller.ParentWindow != null) {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                        // The pages are changed before callback runs, so the wizard goes on to the
                        // abort flow.
                        if (Wizard != null) {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    // callback runs once the read has answered.
                    callback();
                });
        }

        /// <summary>
        /// This method is used to handle OnCancel event
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
