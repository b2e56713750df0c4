/*
 * Drives the 20 mA step of the secondary analog output trim. Entering the page sets mASetOutputTo2
 * to 20 and calls TrimHelper.FixUnfixSecondaryMA with 20. Next writes the value then held in
 * mASetOutputTo2 to TrimMAOSecondary_20mA; the write is asynchronous, so OnNext keeps the wizard's
 * callback in NextCallback for the write handler. A good write advances. A rejected write shows
 * the device's reason and reroutes the wizard to Process_Abort_Flow. Cancel and closing call the
 * helper with 0, and all of these reuse the helper made in Enter, so Enter must run first.
 */
using System;
using System.Linq;
using System.Windows;

using SOLRELIO.Common;

using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;

using SOLRELIO.Controls;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    internal class StartOrion20mAOutput2TrimPage : MethodPage
    {
        #region Private Fields
        /// <summary>
        /// Created in Enter; ReEnter, WidgetClosing and OnCancel use it without a null check.
        /// </summary>
        private TrimHelper _TrimHelper;
        #endregion


        #region Constructor
        public StartOrion20mAOutput2TrimPage(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds the wizard's Next callback across the asynchronous write; it is set in OnNext
        /// before the write starts.
        /// </summary>
        private SOLRELIO.UI.LoadNextCallback NextCallback { get; set; }
        #endregion

        #region Overrides
        public override void Enter()
        {
            base.Enter();

            // Seeds the entry field with 20, so Next writes 20 unless the user changes it.
            this.Controller.SetValue("mASetOutputTo2", 20D);
            base.Wizard.SetButtonState(MethodPageButtonState.Forward);

            this._TrimHelper = new TrimHelper(this.Controller, this._Log);
            this._TrimHelper.FixUnfixSecondaryMA(20f, 
                delegate(bool fixresult)
                {
                });

        }

        public override void ReEnter()
        {
            base.ReEnter();
            this._TrimHelper.FixUnfixSecondaryMA(20f,
                delegate(bool fixresult)
                {
                });
            base.Wizard.SetButtonState(MethodPageButtonState.Forward);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device the method returns without calling the callback, so
            // the wizard does not advance.
            if (this.Controller == null || this.Controller.Device == null) return;

            // Invalid entries stop here: a warning is shown, the parent window is brought to the
            // front again, only Back is enabled, and the callback is neither stored nor called.
            if (Controller.IsInValidHotItemsExist())
            {
                SOLRELIO.Common.SOLRELIOMessageBoxResults solreLioInvalidMAMessage = Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                   SOLRELIOMessageBoxButtons.OK,
                   System.Windows.MessageBoxImage.Warning,
                   SOLRELIOMessageBoxDefaultButton.Button1,
                   false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hWnd);
                }
                base.Wizard.SetButtonState(MethodPageButtonState.Backward);
                return;
            }
            this.NextCallback = callback;
            // The buttons stay disabled until the write handler decides the outcome.
            base.Wizard.SetButtonState(MethodPageButtonState.None);
            DoMa2Trim20NextOperation();            
        }

        private void DoMa2Trim20NextOperation()
        {
            float measuredOutput = 0;          
            DataItem dataitem = Controller.GetItem("mASetOutputTo2");
            // If the item is missing, or its text does not parse, measuredOutput stays 0 and 0 is
            // written; on a parse failure that 0 is also stored into the item. A value like "20.1"
            // parses to 20.1 and leaves the item unchanged.
            if (dataitem != null && dataitem.Value != null && !float.TryParse(dataitem.Value.ToString(), out measuredOutput))
            {
                Controller.SetValue("mASetOutputTo2", measuredOutput);
            }
          
            ItemValueCollection col = new ItemValueCollection();
            ItemValue vTemp;
            // A single-item write of TrimMAOSecondary_20mA that carries measuredOutput as a float.
            col.Add(vTemp = new ItemValue { Name = "TrimMAOSecondary_20mA", Value = measuredOutput });
            this._Log.Debug("StartOrion20mAOutput2TrimPage :: DoMa2Trim20NextOperation : MeasuredOutput :" + measuredOutput.ToString());

            // The write happens only when the controller reports unsaved changes; otherwise Back
            // is enabled and the wizard advances without writing.
            if (Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, col,
                delegate(WriteResponse writeTrimResponse)
                {
                    // If the page was detached or no response came, nothing else runs, including
                    // the callback.
                    if (this.Controller == null || this.Controller.Device == null || writeTrimResponse == null) { return; }
                    // Success needs both a good status and a result collection.
                    if (StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                    {
                        this._Log.Debug("StartOrion20mAOutput2TrimPage :: DoMa2Trim20NextOperation : Start_20_MaTrim : TrimMAOSecondary_20mA is written with value " + measuredOutput.ToString());

                        DataItem itemCur = this.Controller.GetItem("mASetOutputTo2");
                        if (itemCur != null)
                        {
                            // Passes the item's current value back through SetValue and clears its
                            // hot state before advancing.
                            this.Controller.SetValue("mASetOutputTo2", itemCur.Value);
                            this.Controller.ClearHotItem("mASetOutputTo2");
                        }
                        this.NextCallback();
                    }
                    else if (writeTrimResponse != null && StatusCode.IsError(writeTrimResponse.Status)
                        &&  writeTrimResponse.ResultCollection != null && writeTrimResponse.ResultCollection.Contains("TrimMAOSecondary_20mA"))
                    {
                        // Reached only when the overall status is an error and the results name
                        // TrimMAOSecondary_20mA. An error without that entry, a good status with
                        // no results, or any other status falls to the last branch, which
                        // re-enables Forward without calling the callback.
                        ItemResult ir = writeTrimResponse.ResultCollection["TrimMAOSecondary_20mA"];
                        if (ir != null && StatusCode.IsError(ir.StatusCode))
                        {
                            string labelText = this.Controller.Device.GetLabelForItem(ir.Name);

                            string writeParamErrorMessage = this.Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" +
                                                            this.Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + labelText + " \n" +
                                                            this.Controller.Device.ResourceProvider.GetString("res_Response") + " : " + this.Controller.Device.ResourceProvider.GetString(ir.StatusCode.Message);
                             
                            Controller.Device.ShowUserDialog(writeParamErrorMessage, "res_ApplicationTitle",
                            SOLRELIOMessageBoxButtons.OK,
                            System.Windows.MessageBoxImage.Error,
                            SOLRELIOMessageBoxDefaultButton.Button1,
                            true);

                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWnd);
                            }                           
                        }
                        // The item is reset to 20 and cleared whether or not the per-item dialog
                        // was shown.
                        Controller.SetValue("mASetOutputTo2", 20D); //Setting old value
                        Controller.ClearHotItem("mASetOutputTo2");

                        if (this.Wizard != null)
                        {
                            // Dropping all queued pages before adding the abort path makes
                            // NextCallback advance into Process_Abort_Flow; with no wizard the
                            // callback is never called.
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                            NextCallback();
                        }
                    }
                    else
                    {
                        base.Wizard.SetButtonState(MethodPageButtonState.Forward);
                    }
                }
                );
                return;
            }

            // With no unsaved changes, Back is enabled and the wizard moves on at once.
            base.Wizard.SetButtonState(MethodPageButtonState.Backward);
            this.NextCallback();
        }

        public override void WidgetClosing()
        {
            this._Log.Debug("StartOrion20mAOutput2TrimPage :: WidgetClosing : StartOrion20mAOutput2TrimPage WidgetClosing ");
            // Calls the helper with 0 and ignores its result.
            this._TrimHelper.FixUnfixSecondaryMA(0,
                delegate(bool fix4Result)
                {
                });
        }

        public override void Leave()
        {
            base.Leave();
            // After leaving the page, only Cancel is enabled.
            base.Wizard.SetButtonState(MethodPageButtonState.Cancel);
        }


        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            if (base.Wizard != null)
            {
                base.Wizard.SetButtonState(MethodPageButtonState.None);
            }

            // Unfix the Fixed Value making 0
            this._TrimHelper.FixUnfixSecondaryMA(0,
                delegate(bool fix4Result)
                {
                    // These steps run only after the helper reports back, and its result flag is
                    // ignored. CancelFlow replaces the current path before the wizard's callback
                    // runs.
                    base.Wizard.IsMethodAborted = false;
                    base.Wizard.RemoveCurrentMethodPath();
                    base.Wizard.AddMethodPath("CancelFlow");
                    callback();
                });
        }
        #endregion
    }
}
