/*
 * Drives the 4 mA step of the secondary analog output trim, following the same steps as the 20 mA
 * page but with mASetOutputTo1, the value 4 and TrimMAOSecondary_4mA. Enter calls
 * TrimHelper.FixUnfixSecondaryMA with 4 before seeding mASetOutputTo1 with 4. Next writes the
 * entered value asynchronously and keeps the wizard's callback in NextCallback until the write
 * handler resolves. Any response that is not a good status with results sends the wizard to
 * Process_Abort_Flow, first showing the device's rejection if the parameter itself failed. The
 * helper made in Enter is reused by ReEnter, WidgetClosing and OnCancel, so Enter must run first.
 */
using System;
using System.Windows;

using SOLRELIO.Common;

using SOLRELIO.Util;
using SOLRELIO.UI;

using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using System.Linq;
using System.Diagnostics;
using SOLRELIO.DTM;


namespace SOLRELIO.DTMOrion
{
    using System.Windows.Controls;

    internal class StartOrion4mAOutput2TrimPage : MethodPage
    {
        #region Private Fields
        /// <summary>
        /// Set in Enter; ReEnter, WidgetClosing and OnCancel use it without a null check.
        /// </summary>
        private TrimHelper _TrimHelper;

        #endregion


        #region Constructor
        public StartOrion4mAOutput2TrimPage(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Carries the wizard's Next callback from OnNext into the asynchronous write handler.
        /// </summary>
        private SOLRELIO.UI.LoadNextCallback NextCallback { get; set; }
        #endregion

        #region Overrides
        public override void Enter()
        {
            base.Enter();
            base.Wizard.SetButtonState(MethodPageButtonState.Forward);
            this._TrimHelper = new TrimHelper(this.Controller, this._Log);
            this._TrimHelper.FixUnfixSecondaryMA(4f,
              delegate(bool callback)
              {
              });
            
            // Seeds the field after the helper call is started, so Next writes 4 unless the user
            // changes it.
            this.Controller.SetValue("mASetOutputTo1", 4D);
        }

        public override void ReEnter()
        {
            base.ReEnter();
            // Re-entering enables only Back here, whereas Enter enables Forward.
            base.Wizard.SetButtonState(MethodPageButtonState.Backward);

            this._TrimHelper.FixUnfixSecondaryMA(4f,
             delegate(bool callback)
             {
             });
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Returns without calling the callback, so the wizard stays on this page.
            if (this.Controller == null || this.Controller.Device == null) return;

            // With invalid entries the user sees a warning, the parent window is brought forward,
            // only Back is enabled, and the callback is neither stored nor called.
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
            // The buttons stay disabled until the write outcome is known.
            base.Wizard.SetButtonState(MethodPageButtonState.None);
            DoMa2Trim4NextOperation();
      }

        private void DoMa2Trim4NextOperation()
        {
            float measuredOutput = 0;

            if (this.Controller == null || Controller.Device == null)
            {
                return;
            }

            DataItem dataitem = Controller.GetItem("mASetOutputTo1");
            // If the item is missing, or its text does not parse, measuredOutput stays 0 and 0 is
            // written; on a parse failure that 0 is also stored into the item. A value like "4.02"
            // parses to 4.02 and leaves the item unchanged.
            if (dataitem != null && dataitem.Value != null && !float.TryParse(dataitem.Value.ToString(), out measuredOutput))
            {
                Controller.SetValue("mASetOutputTo1", measuredOutput);
            }

            ItemValueCollection col = new ItemValueCollection();
            ItemValue vTemp;
            // A single-item write of TrimMAOSecondary_4mA that carries measuredOutput as a float.
            col.Add(vTemp = new ItemValue { Name = "TrimMAOSecondary_4mA", Value = measuredOutput });

            this._Log.Debug("StartOrion4mAOutput2TrimPage :: DoMa2Trim4NextOperation : Start_4_Ma2Trim : Writing Start_4_Ma2Trim is written with value " + measuredOutput.ToString());

            // Only a controller with unsaved changes triggers the write; otherwise Back is enabled
            // and the wizard advances at once.
            if (Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, col,
                delegate(WriteResponse writeTrimResponse)
                {
                    // A detached page or a missing response ends the handler without calling the
                    // callback.
                    if (this.Controller == null || this.Controller.Device == null || writeTrimResponse == null) { return; }

                    // Success needs a good status and a result collection; a good status with no
                    // collection goes to the abort branch.
                    if (StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                    {
                        this._Log.Debug("StartOrion4mAOutput2TrimPage :: DoMa2Trim4NextOperation : Start_4_Ma2Trim : TrimMAOSecondary_4mA is written with value " + measuredOutput.ToString());

                        DataItem itemCur = this.Controller.GetItem("mASetOutputTo1");
                        if (itemCur != null)
                        {
                            // Passes the item's current value back through SetValue and clears its
                            // hot state before advancing.
                            this.Controller.SetValue("mASetOutputTo1", itemCur.Value);
                            this.Controller.ClearHotItem("mASetOutputTo1");
                        }

                        this.NextCallback();
                    }
                    else
                    {
                        // Only a per-item error for this parameter produces the rejection dialog;
                        // any other non-good status goes straight to the abort flow.
                        ItemResult ir = (writeTrimResponse.ResultCollection != null && writeTrimResponse.ResultCollection.Contains("TrimMAOSecondary_4mA"))
                            ? writeTrimResponse.ResultCollection["TrimMAOSecondary_4mA"] : null;
                        if (ir != null && StatusCode.IsError(ir.StatusCode))
                        {
                            string labelText = this.Controller.Device.GetLabelForItem(ir.Name);

                            // Builds three lines: the rejection text, the parameter label, and the
                            // status message looked up as a resource key, joined with " \n".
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
                        // Resets the field to 4 and clears it after every failed write, whether or
                        // not the dialog was shown.
                        Controller.SetValue("mASetOutputTo1", 4D);//Write back the old value
                        Controller.ClearHotItem("mASetOutputTo1");

                        if (this.Wizard != null)
                        {
                            // Dropping all pages before adding Process_Abort_Flow makes
                            // NextCallback advance into the abort path; without a wizard the
                            // callback is not called.
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                            NextCallback();
                        }
                    }
                }
                );
                return;
            }

            // With no unsaved changes nothing is written, Back is enabled and the wizard moves on.
            base.Wizard.SetButtonState(MethodPageButtonState.Backward);
            this.NextCallback();
      }

      public override void WidgetClosing()
      {
          // Calls the helper with 0 and ignores its result; the debug line is written after the
          // call has started.
          this._TrimHelper.FixUnfixSecondaryMA(0,
              delegate(bool fixResult)
              {
              });

            this._Log.Debug("StartOrion4mAOutput2TrimPage :: WidgetClosing : StartOrion4mAOutput2TrimPage WidgetClosing ");
        }


        public override void Leave()
        {
            base.Leave();
            // After leaving, only Cancel is enabled.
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
                delegate(bool fixResult)
                {
                    // Runs only once the helper answers, and its result flag is ignored.
                    // CancelFlow replaces the current path before the wizard's callback is called.
                    this._Log.Debug("StartOrion4mAOutput2TrimPage :: UnFixing the Value to 0");
                    base.Wizard.IsMethodAborted = false;
                    base.Wizard.RemoveCurrentMethodPath();
                    base.Wizard.AddMethodPath("CancelFlow");
                    callback();
                });
        }
        #endregion
    }
}
