/*
 * Handles Next and Cancel for the Channel B settings page. Next refuses to proceed while any
 * pending hot item fails its input mask. It then drops pending cutoff edits whose source code
 * (SecondaryVariableCodeHART or TertiaryMAOSource) is not in the KeepsFlowCutoff list, writes the
 * remaining hot items, and either advances or routes to Process_Abort_Flow. Cancel abandons the
 * whole method by dropping all pages and queuing CancelFlow.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class ChannelBPage : MethodPage
    {
        #region Constructor

        public ChannelBPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion

        #region public methods

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            { _Log.Error("ChannelBPage :: OnNext : Verification value is NULL"); return; }

            // Returns without invoking the callback, so the wizard stays on this page. Next is
            // re-enabled after the message so the user can correct the entry and try again.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (Controller.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                Wizard.SetButtonState(MethodPageButtonState.EnableNext);
                return;
            }

            // Read once here and reused for the Contains checks and for the write below.
            ItemValueCollection hotItems = Controller.GetHotItems();

            // Starts at -1 and stays there if the item or its value is missing, in which case the
            // cutoff check is skipped. short.TryParse sets the result to 0 when parsing fails, so
            // a non-numeric value counts as code 0, which keeps the cutoff.
            short secondaryMaoValue = -1;
            EnumDataItem SecondaryVariableCodeHART = Controller.GetItem("SecondaryVariableCodeHART") as EnumDataItem;
            if (SecondaryVariableCodeHART != null && SecondaryVariableCodeHART.Value != null)
            {
                short.TryParse(SecondaryVariableCodeHART.Value.ToString(), out secondaryMaoValue);

                // Example: a source code of 73 is in the list, so the cutoff edit is kept and
                // written. A code of 40 is not in the list, so FlowCutoffForSecondaryMaOutput is
                // cleared from the pending items.
                if (hotItems != null && hotItems.Contains("FlowCutoffForSecondaryMaOutput") && !KeepsFlowCutoff(secondaryMaoValue))
                {
                    Controller.ClearHotItem("FlowCutoffForSecondaryMaOutput");
                }
            }

            // Applies the same rule as the secondary source, this time to TertiaryMAOCutoff.
            short tertiaryMaoValue = -1;
            EnumDataItem TertiaryMAOSource = Controller.GetItem("TertiaryMAOSource") as EnumDataItem;
            if (TertiaryMAOSource != null && TertiaryMAOSource.Value != null)
            {
                short.TryParse(TertiaryMAOSource.Value.ToString(), out tertiaryMaoValue);

                if (hotItems != null && hotItems.Contains("TertiaryMAOCutoff") && !KeepsFlowCutoff(tertiaryMaoValue))
                {
                    Controller.ClearHotItem("TertiaryMAOCutoff");
                }
            }

            // The write happens only when the controller is dirty and at least one item is
            // pending. Otherwise Next is enabled and the wizard advances at once.
            if (Controller.IsDirty && hotItems != null && hotItems.Count > 0)
            {
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, hotItems, delegate(WriteResponse writeResponse)
                {
                    if (Wizard == null) { _Log.Error("ChannelBPage :: OnNext : Wizard is NULL"); return; }

                    // A missing response or result collection logs and returns without invoking
                    // the callback, which leaves the wizard where it is.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChannelBPage :: OnNext : Verification value is NULL"); return;
                    }

                    if (writeResponse != null && Controller != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        _Log.Info("ChannelBPage :: OnNext :Write value is Successful");
                        Wizard.SetButtonState(MethodPageButtonState.EnableNext);
                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.EnableNext);
                callback.Invoke();
            }
        }

        /// <summary>
        /// Sets IsCustomMethodAbort and drops all queued pages before queuing CancelFlow, which
        /// abandons the whole method instead of only the current path.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            if (Wizard == null) { _Log.Error("ChannelBPage :: OnCancel : Wizard is NULL"); return; }
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns true for the twelve source codes whose cutoff edit is kept. Any other code,
        /// including -1, returns false.
        /// </summary>
        private static bool KeepsFlowCutoff(short code)
        {
            return code == 0 || code == 5 || code == 16 || code == 23 || code == 26 || code == 29 ||
                   code == 62 || code == 91 || code == 73 || code == 75 || code == 78 || code == 81;
        }

        #endregion
    }
}
