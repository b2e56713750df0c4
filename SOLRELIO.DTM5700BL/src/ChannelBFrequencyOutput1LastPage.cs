/*
 * Finishes a wizard step on Next. Entries that fail their input mask keep the user on this page;
 * otherwise any changed hot items are written to the device, and the remaining pages are replaced
 * by a follow-on path. A good write, or having nothing to write, leads to FrequencyOutput1Flow,
 * while a failed write leads to Process_Abort_Flow. The wizard moves on only when callback is
 * called.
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
  internal class ChannelBFrequencyOutput1LastPage : MethodPage
  {
    public ChannelBFrequencyOutput1LastPage(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
      _Log = logger;
    }

    public override void OnNext(LoadNextCallback callback)
    {
      // Without a controller or device, only an error is logged and callback is not called, so the
      // page stays where it is.
      if (Controller == null || Controller.Device == null)
      {
        _Log.Error("WriteMethod :: OnNext : Verification value is NULL.");
      }
      else
      {
        if (Controller.IsInValidHotItemsExist())
        {
          // Invalid entries end the step here with no write, and Next is re-enabled so the user
          // can retry.
          Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", Common.SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, Common.SOLRELIOMessageBoxDefaultButton.Button3, false);
          if (Controller.ParentWindow != null)
          {
            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
            DTMPopupWindow.SetForegroundWindow(windowHandle);
          }
          Wizard.SetButtonState(MethodPageButtonState.Next);
        }
        else
        {
          Wizard.SetButtonState(MethodPageButtonState.WaitingForIO);
          if (Controller.IsDirty)
          {
            // The next path is chosen inside this completion handler, once the device has
            // answered.
            Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted =>
            {
              if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
              {
                // Hot items are cleared only on a good status, so edits from a failed write stay
                // pending.
                Controller.ClearAllHotItems();
                if (Wizard == null)
                  return;
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("FrequencyOutput1Flow");
                Wizard.SetButtonState(MethodPageButtonState.Next);
                callback();
              }
              else
              {
                // A null response or a status that is not an error skips the message but still
                // aborts below.
                if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null))
                {
                  IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                  DTMPopupWindow.SetForegroundWindow(windowHandle);
                }
                if (Wizard == null)
                  return;
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("Process_Abort_Flow");
                callback();
              }
            });
          }
          else
          {
            if (Wizard == null)
              return;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("FrequencyOutput1Flow");
            Wizard.SetButtonState(MethodPageButtonState.Next);
            callback();
          }
        }
      }
    }

    public override void OnCancel(LoadCancelCallback callback)
    {
      // The base cancel handling runs first; the current path is then swapped for CancelFlow.
      base.OnCancel(callback);
      Wizard.IsMethodAborted = false;
      Wizard.RemoveCurrentMethodPath();
      Wizard.AddMethodPath("CancelFlow");
      callback();
    }
  }
}
