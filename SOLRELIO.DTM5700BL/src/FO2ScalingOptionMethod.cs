/*
 * Writes the Frequency Output 2 scaling method chosen on this page and routes the wizard to the
 * matching flow. OnNext maps the first checked of FreqFlow, PulseUnit and UnitPulses to index 0, 1
 * or 2, adds that option's FO2Scaling flow path and writes the index to
 * FrequencyOutputScalingMethod. Its write callback clears hot items on success or switches to
 * Process_Abort_Flow on failure, calls callback, then resets all three options. OnCancel removes
 * the current method path and adds CancelFlow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    ///<summary>
    ///FO2ScalingOptionMethod - Frequency Output 2 scaling method page
    ///</summary>
    internal class FO2ScalingOptionMethod : MethodPage
    {
        #region Constructors

        public FO2ScalingOptionMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Overrides
        public override void OnNext(LoadNextCallback callback)
        {
            // Controller is checked before Wizard here, and either guard logs and returns without
            // calling callback.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("FO2ScalingOptionMethod :: OnNext : Verification value is Null");
                return;
            }
            if (this.Wizard == null)
            {
                _Log.Error("FO2ScalingOptionMethod :: OnNext : Wizard is NULL");
                return;
            }

            // Stays 0 when no option is checked, so 0 is still written but no flow path is added.
            ushort selectedIndex = 0;
            DataItemCollection dataCollection = ((WidgetController)Controller).BindableItemCollection;
            if (dataCollection == null)
            {
                _Log.Error("FO2ScalingOptionMethod :: OnNext : DataItemCollection IS NULL");
                return;
            }

            DataItem scalingMethodItem = dataCollection["FrequencyOutputScalingMethod"] as DataItem;
            if (scalingMethodItem == null)
            {
                _Log.Error("FO2ScalingOptionMethod :: OnNext : FrequencyOutputScalingMethod value is Null");
                return;
            }

            // Options are tested in index order and the first true UserValue wins. For example, if
            // PulseUnit and UnitPulses are both true, the result is index 1 and
            // FO2ScalingPulseUnitFlow.
            if (dataCollection.Contains("FreqFlow") && Convert.ToBoolean(dataCollection["FreqFlow"].UserValue))
            {
                selectedIndex = 0;
                this.Wizard.AddMethodPath("FO2ScalingFrequencyFlow");
            }
            else if (dataCollection.Contains("PulseUnit") && Convert.ToBoolean(dataCollection["PulseUnit"].UserValue))
            {
                selectedIndex = 1;
                this.Wizard.AddMethodPath("FO2ScalingPulseUnitFlow");
            }
            else if (dataCollection.Contains("UnitPulses") && Convert.ToBoolean(dataCollection["UnitPulses"].UserValue))
            {
                selectedIndex = 2;
                this.Wizard.AddMethodPath("FO2ScalingUnitPulseFlow");
            }

            ItemValueCollection outputItems = new ItemValueCollection();
            outputItems.Add(new ItemValue(scalingMethodItem.Name, selectedIndex));

            // Uses a default OperationContext. The flow path added above is already in place while
            // the write runs.
            Controller.AsyncIO.WriteAsync(new OperationContext(), outputItems, delegate(WriteResponse writeCompleted)
            {
                // A null controller or response returns without calling callback and without
                // resetting the options or hot items.
                if (Controller == null || writeCompleted == null)
                {
                    return;
                }
                if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    _Log.Info("FO2ScalingOptionMethod :: OnNext :Write value is Successful");
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // The parent window is brought forward only for an error status that
                    // HandleErrorWarningMessages returns true for. Other failure statuses skip
                    // straight to Leave and the abort flow.
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(handle);
                        }
                    }
                    base.Leave();
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Called once after either outcome. The three options are reset only after this
                // call, and hot items are cleared again after those changes.
                callback();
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
                    Controller.ClearAllHotItems();
                }
            });
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            if (this.Wizard == null)
            {
                _Log.Error("FO2ScalingOptionMethod :: OnCancel : Wizard is NULL");
                return;
            }
            // Follows the same steps as Discrete1Page.OnCancel: IsMethodAborted is cleared, only
            // the current method path is removed and CancelFlow is added.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
