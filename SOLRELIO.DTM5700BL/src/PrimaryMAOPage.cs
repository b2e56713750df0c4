/*
 * Handles Next and Cancel for the primary mA output page. Next blocks while hot items fail their
 * input mask. It then drops a pending FlowCutoffForPrimaryMaOutput edit when
 * PrimaryMAOVariableCode is not one of the listed codes, and writes all pending hot items with
 * Next disabled until the write completes. Success advances the wizard, while failure drops all
 * queued pages and routes to Process_Abort_Flow.
 */
using System;
using System.Linq;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class PrimaryMAOPage : MethodPage
    {
        #region constructor

        public PrimaryMAOPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion

        #region public methods

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            { _Log.Error("PrimaryMAOPage :: OnNext : Controller is NULL"); return; }

            // Returns without invoking the callback, so the wizard stays on this page after the
            // message.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (Controller.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // These are the source codes for which a pending cutoff edit is kept. They are the
            // same twelve values that KeepsFlowCutoff lists in ChannelBPage.
            const int FLOWCODE = 5;
            const int NONECODE = 0;
            const int PRIMARYMAOCODE = 16;
            const int TDMAOCODE = 23;
            const int TERTIARYMAOCODE = 26;
            const int MA1CODE = 29;
            const int QM4200RPCODE = 62;
            const int LOOPCURRENTCODE = 91;
            const int MA2CODE = 73;
            const int ADDITIONALMAOCODE = 75;
            const int TEMPERATURECODE = 78;
            const int REMOTEINPUTCODE = 81;

            // Stays -1 when the item or its value is missing. Since -1 matches none of the codes,
            // a pending cutoff edit is then cleared. A non-numeric value parses to 0 and keeps the
            // edit.
            short primaryMAOValue = -1;
            EnumDataItem PrimaryMAOVariableCode = Controller.GetItem("PrimaryMAOVariableCode") as EnumDataItem;
            if (PrimaryMAOVariableCode != null && PrimaryMAOVariableCode.Value != null)
            {
                short.TryParse(PrimaryMAOVariableCode.Value.ToString(), out primaryMAOValue);
            }
            ItemValueCollection hotItems = Controller.GetHotItems();

            if (hotItems != null && hotItems.Contains("FlowCutoffForPrimaryMaOutput"))
            {
                // Example: code 78 keeps the edit, so it is written. Code 40 matches none of the
                // codes, so FlowCutoffForPrimaryMaOutput is removed from the pending items.
                if (primaryMAOValue != NONECODE && primaryMAOValue != FLOWCODE && primaryMAOValue != PRIMARYMAOCODE &&
                    primaryMAOValue != TDMAOCODE && primaryMAOValue != TERTIARYMAOCODE && primaryMAOValue != MA1CODE &&
                    primaryMAOValue != QM4200RPCODE && primaryMAOValue != LOOPCURRENTCODE && primaryMAOValue != MA2CODE && primaryMAOValue != ADDITIONALMAOCODE && primaryMAOValue != TEMPERATURECODE
                    && primaryMAOValue != REMOTEINPUTCODE)
                {
                    Controller.ClearHotItem("FlowCutoffForPrimaryMaOutput");
                }
            }

            // Next stays disabled while the write is outstanding. It is re-enabled here only on
            // success or when nothing is dirty.
            Wizard.SetButtonState(MethodPageButtonState.DisableNext);
            if (Controller.IsDirty)
            {
                // Writes every pending hot item at priority 0. The callback may run after this
                // method has already returned.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                {
                    if (Wizard == null) { _Log.Error("PrimaryMAOPage :: OnNext : Wizard is NULL"); return; }

                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("PrimaryMAOPage :: OnNext :Write value is Successful");
                        Wizard.SetButtonState(MethodPageButtonState.EnableNext);
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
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
        /// Clears IsMethodAborted and replaces the current method path with CancelFlow, leaving
        /// other queued pages in place.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }


        #endregion
    }
}
