/*
 * Writes changed hot items on Next and continues the wizard in every completed case. A good write
 * clears the hot items. A handled error message also redirects the wizard to Process_Abort_Flow,
 * while any other failure calls callback with the path unchanged.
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
  internal class WriteMethod3 : MethodPage
  {
    public WriteMethod3(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
      _Log = logger;
    }

    public override void OnNext(LoadNextCallback callback)
    {
      if (Controller == null || Controller.Device == null)
      {
        _Log.Error("WriteMethod3 :: OnNext : Verification value is Null");
      }
      else
      {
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
              // Only an error status whose messages were handled redirects to Process_Abort_Flow;
              // a null response or an unhandled error keeps the current path and the hot items.
              if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
              {
                if (Controller.HandleErrorWarningMessages(writeCompleted))
                {
                  if (Controller.ParentWindow != null)
                  {
                    IntPtr intPtr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(intPtr);
                  }
                  // Without a wizard the redirect is skipped, yet callback below still runs.
                  if (Wizard != null)
                  {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                  }
                }
              }
              callback();
            }
          }));
        }
        else
        {
          // With no changes, callback continues without a device call.
          Wizard.SetButtonState(MethodPageButtonState.Next);
          callback();
        }
      }
    }

    public override void OnCancel(LoadCancelCallback callback)
    {
      base.OnCancel(callback);
      // Cancel resets IsMethodAborted and replaces the current path with CancelFlow.
      Wizard.IsMethodAborted = false;
      Wizard.RemoveCurrentMethodPath();
      Wizard.AddMethodPath("CancelFlow");
      callback();
    }
  }
}
