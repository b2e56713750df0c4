/*
 * Resets SetFrequencyOutputScaling to false on entry, then on Next writes any changed hot items
 * and continues on the current path. A good write clears the hot items, while a failed write swaps
 * the remaining pages for Process_Abort_Flow. No input-mask check is made before writing.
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
  internal class WriteMethod2 : MethodPage
  {
    public WriteMethod2(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
      _Log = logger;
    }

    public override void Enter()
    {
      base.Enter();
      if (Controller == null)
      {
        _Log.Error("WriteMethod2 :: Enter : Controller is Null");
      }
      else
      {
        // A missing item or controller is only logged, and Enter still completes after base.Enter.
        DataItem dataItem = Controller.GetItem("SetFrequencyOutputScaling");
        // This runs on each Enter, so a previous true is replaced by false.
        if (dataItem != null)
          dataItem.SetValue(false);
        else
          _Log.Error("WriteMethod2 :: Enter : SetFrequencyOutputScaling value is Null");
      }
    }

    public override void OnNext(LoadNextCallback callback)
    {
      if (Controller == null || Controller.Device == null)
      {
        _Log.Error("WriteMethod2 :: OnNext : Verification value is Null");
      }
      else
      {
        // When nothing is dirty, no device call is made and callback runs immediately.
        if (Controller.IsDirty)
        {
          Controller.AsyncIO.WriteHotItemsAsync(1, (DeviceWriteCallback) (writeCompleted =>
          {
            if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
            {
              Wizard.SetButtonState(MethodPageButtonState.Next);
              Controller.ClearAllHotItems();
              callback();
            }
            else
            {
              // A null response or a status that is not an error skips the message but still takes
              // the abort path.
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
          Wizard.SetButtonState(MethodPageButtonState.Next);
          callback();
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
