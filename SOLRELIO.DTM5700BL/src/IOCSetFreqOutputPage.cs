/*
 * Writes the frequency output scaling method chosen on a wizard page and routes the wizard to the
 * matching scaling flow. OnNext first refuses to go on while invalid hot items exist. It then maps
 * whichever of the three boolean items FreqFlow, PulseUnit or UnitPulses is true to 0, 1 or 2,
 * adds the method path for that choice and writes the number to FrequencyOutputScalingMethod. The
 * write callback clears hot items on success or switches to the abort flow on failure, calls the
 * wizard callback, and then resets all three booleans. OnCancel drops only the current method path
 * and adds the cancel flow.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class IOCSetFreqOutputPage : MethodPage
    {
        public IOCSetFreqOutputPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Override of the base onNext
        /// Called when the user clicks on the Next Page.
        /// We write the items that were changed to the device here.
        /// </summary>
        /// <param name="callback">Specifyes the callback to call when we are done.</param>
        public override void OnNext(LoadNextCallback callback)
        {

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOCSetFreqOutputPage :: OnNext : Verification value is Null");
                return;
            }

            // Check wether Invalid Hot times are present , If items are invalid , Do not enable action
            if (Controller.IsInValidHotItemsExist())
            {
                // The dialog text comes from resource keys. Afterwards the parent window is
                // brought back to the front and Next is re-enabled, so the user can correct the
                // input and try again.
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok,
                                                        System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr parentWindowsHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(parentWindowsHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Stays 0 if none of the three booleans is true; 0 is then written without any method
            // path being added.
            ushort SelectedValue = 0;
            DataItemCollection dataCollection = (Controller as WidgetController).BindableItemCollection;
            if (dataCollection == null)
            {
                return;
            }

            DataItem scalingMethodItem = dataCollection["FrequencyOutputScalingMethod"] as DataItem;

            if (scalingMethodItem == null)
            {
                _Log.Error("IOCSetFreqOutputPage :: OnNext : FrequencyOutputScalingMethod value is Null");
                return;
            }


            // Checked in the order FreqFlow, PulseUnit, UnitPulses; the first item that exists and
            // converts to true wins. Example: FreqFlow false and PulseUnit true gives
            // SelectedValue 1 and the IOFO1ScalingPulseUnitFlow path.
            if (dataCollection.Contains("FreqFlow") == true
                && Convert.ToBoolean(dataCollection["FreqFlow"].UserValue))
            {
                SelectedValue = 0;
                Wizard.AddMethodPath("IOFO1ScalingFrequencyFlow");
            }
            else if (dataCollection.Contains("PulseUnit") == true
                && Convert.ToBoolean(dataCollection["PulseUnit"].UserValue))
            {
                SelectedValue = 1;
                Wizard.AddMethodPath("IOFO1ScalingPulseUnitFlow");
            }
            else if (dataCollection.Contains("UnitPulses") == true
                && Convert.ToBoolean(dataCollection["UnitPulses"].UserValue))
            {
                SelectedValue = 2;
                Wizard.AddMethodPath("IOFO1ScalingUnitPulseFlow");
            }

            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue(scalingMethodItem.Name, SelectedValue));

            // The method path above is already added when the write starts; on a failed write the
            // callback adds the abort path after RemoveAllPages.
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemValues, delegate(WriteResponse writeCompleted)
            {
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                {
                    _Log.Error("IOCSetFreqOutputPage :: OnNext : ResultCollection value is Null");
                    return;
                }

                if (StatusCode.IsGood(writeCompleted.Status))
                {
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // HandleErrorWarningMessages is only called for an error status, and the
                    // parent window is raised only when it returns true; a non-good status that is
                    // not an error goes straight to the abort flow.
                    if (writeCompleted != null && Controller != null &&
                        StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                    }

                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // callback runs on success and on failure, before the three booleans below are
                // reset.
                callback();

                

                // Reset the Boolean values to false
                if (dataCollection != null)
                {
                    if (dataCollection.Contains("FreqFlow"))
                    {
                        dataCollection["FreqFlow"].UserValue = false;
                    }

                    if (dataCollection.Contains("PulseUnit"))
                    {
                        dataCollection["PulseUnit"].UserValue = false;
                    }

                    if (dataCollection.Contains("UnitPulses"))
                    {
                        dataCollection["UnitPulses"].UserValue = false;
                    }
                    // Hot items are cleared again after the resets, on both the success and the
                    // failure path.
                    Controller.ClearAllHotItems();
                }
            });
        }

        /// <summary>
        /// Called by base before we get ready to cancel this page.
        /// </summary>
        /// <param name="callback">Specifies the cancel callback to call when we are done.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Unlike the other pages' cancel handlers, this one clears IsMethodAborted and removes
            // only the current method path instead of all pages before adding CancelFlow.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback();
        }

    }
}
