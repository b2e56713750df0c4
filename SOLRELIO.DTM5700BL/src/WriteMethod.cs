/*
 * Commits the page's hot items on Next and leaves the wizard's path unchanged unless the write
 * fails. Entries that fail their input mask keep the user on the page with Next re-enabled.
 * Otherwise changed items are written and, on a good status, cleared before callback continues. A
 * failed write replaces the remaining pages with Process_Abort_Flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
  internal class WriteMethod : MethodPage
  {
    public WriteMethod(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
      _Log = logger;
    }

    public override void OnNext(LoadNextCallback callback)
    {
      // A missing controller or device is only logged; callback is not called.
      if (Controller == null || Controller.Device == null)
      {
        _Log.Error("WriteMethod :: OnNext : Verification value is NULL.");
      }
      else
      {
        if (Controller.IsInValidHotItemsExist())
        {
          Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", Common.SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, Common.SOLRELIOMessageBoxDefaultButton.Button3, false);
          if (Controller.ParentWindow != null)
          {
            IntPtr intPtr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
            DTMPopupWindow.SetForegroundWindow(intPtr);
          }
          Wizard.SetButtonState(MethodPageButtonState.Next);
        }
        else
        {
          // The buttons wait for IO until the write finishes or is skipped; the abort branch does
          // not reset them.
          Wizard.SetButtonState(MethodPageButtonState.WaitingForIO);
          if (Controller.IsDirty)
          {
            Controller.AsyncIO.WriteHotItemsAsync(1, (DeviceWriteCallback) (writeCompleted =>
            {
              if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
              {
                // Next is set and the hot items are cleared before callback continues the current
                // path.
                Wizard.SetButtonState(MethodPageButtonState.Next);
                Controller.ClearAllHotItems();
                callback();
              }
              else
              {
                if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null))
                {
                  IntPtr intPtr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                  DTMPopupWindow.SetForegroundWindow(intPtr);
                }
                if (Wizard == null)
                  return;
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("Process_Abort_Flow");
                callback();
              }
            }));
          }
          else
          {
            // Nothing changed, so no device call is made and the current path simply continues.
            Wizard.SetButtonState(MethodPageButtonState.Next);
            callback();
          }
        }
      }
    }

    public override void OnCancel(LoadCancelCallback callback)
    {
      base.OnCancel(callback);
      // Cancel clears IsMethodAborted and swaps the current path for CancelFlow.
      Wizard.IsMethodAborted = false;
      Wizard.RemoveCurrentMethodPath();
      Wizard.AddMethodPath("CancelFlow");
      callback();
    }
  }
}
