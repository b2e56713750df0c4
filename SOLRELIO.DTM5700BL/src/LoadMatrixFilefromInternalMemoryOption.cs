/*
 * Runs a wizard page that, when the "Yes" radio button is checked, copies the device's
 * ConfigFileMatrixBeingConfiguredIndex into ActiveCalculationCurve and then finishes the method.
 * The index is read first, and the write starts from the read's callback. If the radio button is
 * not checked, the page adds MethodComplete straight away. A failed read or write replaces the
 * remaining pages with Process_Abort_Flow and marks the abort as custom.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    internal class LoadMatrixFilefromInternalMemoryOption : MethodPage
    {
        public LoadMatrixFilefromInternalMemoryOption(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller the page only logs and returns, so the wizard does not advance.
            if (Controller == null)
            {
                _Log.Error("LoadMatrixFilefromInternalMemoryOption :: OnNext : Verification is failed.");
                return;
            }

            SOLRELIORadioButton radioButtonYes = Controller.GetControl("Yes") as SOLRELIORadioButton;
            DataItem dataItem = Controller.GetItem("Yes");

            // Both the "Yes" control and a "Yes" data item must exist and the control must be
            // checked; otherwise the else branch completes the method without any device access.
            if (radioButtonYes != null && dataItem != null && radioButtonYes.IsChecked() == true)
            {
                ItemCollection items = new ItemCollection();
                ItemValueCollection itemValueCollection = new ItemValueCollection();
                items.Add(new Item("ConfigFileMatrixBeingConfiguredIndex"));

                Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1, SessionID = Controller.SessionID }, items, (DeviceReadResponse) =>
                {
                    if (DeviceReadResponse != null && DeviceReadResponse.ResultCollection != null && StatusCode.IsGood(DeviceReadResponse.Status) && DeviceReadResponse.ResultCollection.Contains("ConfigFileMatrixBeingConfiguredIndex"))
                    {
                        // Convert.ToInt16 turns a null value into 0 and throws for values outside
                        // the Int16 range. For example, a read value of 3 gives index 3, which is
                        // written as ActiveCalculationCurve 3.
                        int index = Convert.ToInt16(DeviceReadResponse.ResultCollection["ConfigFileMatrixBeingConfiguredIndex"].Value);
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("LoadMatrixFilefromInternalMemoryOption :: OnNext : Verification is failed.");
                            return;
                        }

                        EnumerationDefinition enumerationDefinition = Controller.Device.GetEnumeration("ConfigFileMatrixBeingEnumeration");
                        // The enumeration must exist and have at least one child before the write
                        // is sent, though its entries are not otherwise used here.
                        if (enumerationDefinition == null || enumerationDefinition.Children == null || enumerationDefinition.Children.Count <= 0)
                        {
                            _Log.Error("LoadMatrixFilefromInternalMemoryOption :: OnNext : Verification value is Null");
                            return;
                        }
                        itemValueCollection.Add(new ItemValue("ActiveCalculationCurve", index));

                        Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate (WriteResponse writeResponse)
                        {
                            if (Controller == null || Wizard == null)
                            {
                                return;
                            }

                            // Success also requires a result collection in the response, not only
                            // a good status.
                            if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsGood(writeResponse.Status))
                            {
                                Wizard.AddMethodPath("MethodComplete");
                            }
                            else
                            {
                                if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                                {
                                    // Only an error status is passed to
                                    // HandleErrorWarningMessages, and the parent window comes to
                                    // the foreground only when that call returns true.
                                    bool error = Controller.HandleErrorWarningMessages(writeResponse);
                                    if (error == true)
                                    {
                                        if (Controller.ParentWindow != null)
                                        {
                                            IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                            DTMPopupWindow.SetForegroundWindow(hWnd);
                                        }
                                    }
                                }
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    // IsCustomMethodAbort is set before the abort path is added,
                                    // so the wizard records that this page ended the method.
                                    Wizard.IsCustomMethodAbort = true;
                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                }
                            }
                            // The callback runs for both outcomes, after the next path has been
                            // chosen.
                            callback();
                        });
                    }
                    else
                    {
                        // A failed index read is logged and leads to the abort path.
                        _Log.Debug("LoadMatrixFilefromInternalMemoryOption :: Enter : Failed to get verification value");
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                        callback();
                    }
                });
            }
            else
            {
                // An unchecked or missing "Yes" choice completes the method without reading or
                // writing anything.
                Wizard.AddMethodPath("MethodComplete");
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Same cancel sequence as the other load page: base handling, clear the aborted flag,
            // replace the current path with CancelFlow, then call the callback.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }        
    }
}
