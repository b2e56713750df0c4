/*
 * Handles Next and Cancel for the secondary mA output page. Next drops a pending
 * FlowCutoffForSecondaryMaOutput edit when SecondaryVariableCodeHART is not one of eight listed
 * codes. It then writes all pending hot items with Next disabled, advancing on success and routing
 * to Process_Abort_Flow on failure. Unlike the primary page, it does not check for hot items that
 * fail their input mask. Cancel replaces the current path with CancelFlow.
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
    class SecondaryMAOPage : MethodPage
    {
        #region Constructor

        public SecondaryMAOPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion

        #region public methods

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            { _Log.Error("SecondaryMAOPage :: OnNext : Verification value is NULL"); return; }

            // Only eight codes are listed here. Codes such as 73, 75, 78 and 81, which keep the
            // cutoff on the primary and Channel B pages, clear it on this page.
            const int FLOWCODE = 5;
            const int NONECODE = 0;
            const int PRIMARYMAOCODE = 16;
            const int TDMAOCODE = 23;
            const int TERTIARYMAOCODE = 26;
            const int MAOCODE = 29;
            const int QM4200RPCODE = 62;
            const int LOOPCURRENT = 91;

            // Stays -1 when the item or its value is missing, which matches no code and clears a
            // pending cutoff edit. A non-numeric value parses to 0 and keeps the edit.
            short secondaryMaoValue = -1;
            EnumDataItem SecondaryVariableCodeHART = Controller.GetItem("SecondaryVariableCodeHART") as EnumDataItem;
            if (SecondaryVariableCodeHART != null && SecondaryVariableCodeHART.Value != null)
            {
                short.TryParse(SecondaryVariableCodeHART.Value.ToString(), out secondaryMaoValue);
            }
            ItemValueCollection hotItems = Controller.GetHotItems();

            if (hotItems != null && hotItems.Contains("FlowCutoffForSecondaryMaOutput"))
            {
                if (secondaryMaoValue != NONECODE && secondaryMaoValue != FLOWCODE && secondaryMaoValue != PRIMARYMAOCODE && secondaryMaoValue != TDMAOCODE && 
                    secondaryMaoValue != TERTIARYMAOCODE && secondaryMaoValue != MAOCODE && secondaryMaoValue != QM4200RPCODE && secondaryMaoValue != LOOPCURRENT)
                {
                    Controller.ClearHotItem("FlowCutoffForSecondaryMaOutput");
                }
            }

            // Next stays disabled while the write is outstanding. It is re-enabled on success or
            // when nothing is dirty.
            Wizard.SetButtonState(MethodPageButtonState.DisableNext);
            if (Controller.IsDirty)
            {
                // Writes every pending hot item at priority 0. On failure, if the error handler
                // reports that it handled the error and a parent window exists, that window is
                // brought to the front.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                {
                    if (Wizard == null) { _Log.Error("SecondaryMAOPage :: OnNext : Wizard is NULL"); return; }

                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("SecondaryMAOPage :: OnNext :  Write value is Successful");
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
        /// Returns without invoking the callback when Wizard is null. Otherwise it clears
        /// IsMethodAborted and replaces the current path with CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            if (Wizard == null) { _Log.Error("SecondaryMAOPage :: OnCancel : Wizard is NULL"); return; }
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        #endregion

    }
}
