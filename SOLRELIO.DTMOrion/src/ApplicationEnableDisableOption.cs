/*
 * Routes the wizard by which of three application options the user selected: the petroleum flow,
 * the concentration flow, or turning both features off on the device. OnNext keeps its callback in
 * _Callback because the turn-off branch finishes asynchronously. DisableFeatures writes false to
 * both feature items. From the write's completion delegate it then queues either exitFlow or the
 * abort flow and calls the stored callback.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Timers;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.DTM;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using System.Security;

namespace SOLRELIO.DTMOrion
{
    internal class ApplicationEnableDisableOption: MethodPage
    {
        #region Private Member Variables

        /// <summary>
        /// Set by OnNext and called from the completion delegate in DisableFeatures, so
        /// DisableFeatures relies on OnNext having run first.
        /// </summary>
        private LoadNextCallback _Callback;  //To move to next page
        #endregion

        #region Constructor
        public ApplicationEnableDisableOption(ILogger logger):base(logger)
        {
        }
        #endregion

        #region MethodPage overrides

        public override void OnNext(LoadNextCallback callback)
        {
            // Stored before the null checks, so the field holds the latest callback even when the
            // method returns early.
            _Callback = callback;

            if (Controller == null || Controller.Device == null)
                return;

            //Lock the wizard buttons
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);

            //Disable "Next" button
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);

            SOLRELIO.Data.DataItem userselection;
            // Names are tested in this array order, and the loop stops at the first one whose item
            // exists and is true. If none is true, no path is queued and callback is not called.
            // Example: petroleum false and concentration true gives CMFeatureFlow.
            foreach (string controlname in new string[] { "PetroleumMeasurementFeature_Hart_SCREEN", "ConcentrationMeasurementFeature_Hart_SCREEN", "PrimaryNone" })
            {
                userselection = Controller.GetItem(controlname);
                if (userselection != null && controlname == "PetroleumMeasurementFeature_Hart_SCREEN" && Convert.ToBoolean(userselection.UserValue))
                {
                    Wizard.AddMethodPath("PMFeatureFlow");
                    Controller.ClearAllHotItems();
                    callback();
                    
                    break;
                }
                else if (userselection != null && controlname == "PrimaryNone" && Convert.ToBoolean(userselection.UserValue))
                {
                //Write to disable PMFeatureHart & CMFeatureHart
                    DisableFeatures();
                    // callback is not called on this branch; the write's completion delegate calls
                    // _Callback instead.
                    break;
                }
                else if (userselection != null && controlname == "ConcentrationMeasurementFeature_Hart_SCREEN" && Convert.ToBoolean(userselection.UserValue))
                {
                    Wizard.AddMethodPath("CMFeatureFlow");
                    Controller.ClearAllHotItems();
                    callback();
                    break;
                }
            }
        }

        /// <summary>
        /// Needs both Controller and Device. The two feature items go out in a single write request
        /// with the value false.
        /// </summary>
        public void DisableFeatures()
        {
            if (Controller == null || Controller.Device == null)
                return;
			
		    ItemValueCollection itemValueCollection = new ItemValueCollection();
		
            itemValueCollection.Add(new ItemValue("PetroleumMeasurementFeature_Hart", false));
            itemValueCollection.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", false));
			
			//Write to the transmitter
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemValueCollection, delegate(WriteResponse writecompleted)
            {
                // This early return skips _Callback as well; a response without results is handled
                // as a failed write below.
                if (Controller == null || Controller.Device == null)
                    return;
                bool bHasResults = writecompleted != null && writecompleted.ResultCollection != null;

                #region Single Write Complete operation
                if (bHasResults && StatusCode.IsGood(writecompleted.Status))//Good
                {
					_Log.Debug("ApplicationEnableDisableOption :: DisableFeatures : Write is sucessfull");
                    // exitFlow is queued on top of the current pages, whereas the failure branch
                    // clears them first.
                    Wizard.AddMethodPath("exitFlow");
                    Controller.ClearAllHotItems();
                    Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
                }
                else
                {
                    _Log.Debug("ApplicationEnableDisableOption :: DisableFeatures : Write is failed");
                    // The && keeps HandleErrorWarningMessages from receiving a response without
                    // results. In that case no message is shown and the window is not raised.
                    bool bWarningOrErrorshown = bHasResults && Controller.HandleErrorWarningMessages(writecompleted);

                    if (bWarningOrErrorshown && Controller.ParentWindow != null)
                    {
                        IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(hwnd);
                    }

                    //Remove other options and add process abort flow
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                #endregion

                // Reached on both success and failure, so the wizard advances once the write has
                // answered while the Controller and Device are still present.
                _Callback();//Reselect radio button and move to Next.
            });
        }



        /// <summary>
        /// Cancel removes every queued page and routes the wizard to CancelFlow.
        /// </summary>
        public override void OnCancel( LoadCancelCallback callback)
        {
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
