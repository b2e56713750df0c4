/*
 * Disables the wizard buttons whenever the page is shown or shown again, and on Next writes
 * changed hot items before continuing on the current path. No input-mask check is made here. A
 * good write clears the hot items, while a failed one replaces the remaining pages with
 * Process_Abort_Flow.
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
  internal class WriteMethod1 : MethodPage
  {
    public WriteMethod1(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
      _Log = logger;
    }

    public override void Enter()
    {
      base.Enter();
      // The buttons stay disabled from entry; within this class, only OnNext sets Next again.
      Wizard.SetButtonState(MethodPageButtonState.Disable);
    }

    public override void ReEnter()
    {
      base.ReEnter();
      Wizard.SetButtonState(MethodPageButtonState.Disable);
    }

    public override void OnNext(LoadNextCallback callback)
    {
      if (Controller == null || Controller.Device == null)
      {
        // Logs only, with no write and no callback.
        _Log.Error("WriteMethod1 :: OnNext : Verification value is Null");
      }
      else
      {
        if (Controller.IsDirty)
        {
          Controller.AsyncIO.WriteHotItemsAsync(1, (DeviceWriteCallback) (writeCompleted =>
          {
            if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
            {
              // The state goes to Next and pending items are cleared only on a good status.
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
          // With nothing to write, the wizard continues at once.
          Wizard.SetButtonState(MethodPageButtonState.Next);
          callback();
        }
      }
    }

    public override void OnCancel(LoadCancelCallback callback)
    {
      base.OnCancel(callback);
      // Cancel clears IsMethodAborted and replaces the current path with CancelFlow.
      Wizard.IsMethodAborted = false;
      Wizard.RemoveCurrentMethodPath();
      Wizard.AddMethodPath("CancelFlow");
      callback();
    }
  }
}
