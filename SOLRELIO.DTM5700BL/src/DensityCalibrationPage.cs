using System;
using System.Windows;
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
    /// class is used take liquid dentisty during Zero calibration
    /// </summary>
    class DensityCalibrationPage : MethodPage
    {
        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public DensityCalibrationPage(ILogger logger)
            : base(logger)
        {
            // _Log is assigned again after the base constructor has received it.
            _Log = logger;
        }

        /// <summary>
        /// Method is used to check whether the method path has ended or not and in process
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {

            // This returns silently with no log, leaving the wizard on this page.
            if (Controller == null || Controller.Device == null || Wizard == null ||
                Controller.Device.ResourceProvider == null)
            {
                return;
            }
            // Invalid hot items block the write and disable navigation until they are fixed.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog(
                     "res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                     SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button4, false);

                // After User Dialog Box is closed, set focus on DTM5700DTM
                if (Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
                // The density is written only when values were edited; otherwise the flow advances
                // with no device write.
                if (Controller.IsDirty)
                {
                    // The hot-item write runs at priority 1, the same level used by the other
                    // pages in this flow.
                    Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                    {
                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status)) //Write Success
                        {
                            _Log.Info("DensityCalibrationPage :: OnNext : Write value is Successful");
                            callback();
                        }
                        else //if write error generated
                        {
                            if (Controller == null || Controller.Device == null
                                || Controller.Device.ResourceProvider == null || writeCompleted == null)
                            {
                                _Log.Error("DensityCalibrationPage :: OnNext : Verification value is NULL.");
                                return;
                            }
                            //Error or exception has ocurred while writing
                            Controller.HandleErrorWarningMessages(writeCompleted);
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                            // On a write error, all pages are cleared so "Process_Abort_Flow" is
                            // the only path left.
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();
                            }
                        }
                    });
                }
                else //No data edited
                {
                    Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);
                    callback();
                }
            }
        }

        /// <summary>
        /// Method enters the current page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
        }

        /// <summary>
        /// Method calls when cancel button is clicked
        /// </summary>
        /// <param name="callback"></param>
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
