/*
 * On Next, writes the value 8 to DiagnosticCode with operation priority 1 and continues the wizard
 * once the device answers. A failed write leaves the page and redirects to Process_Abort_Flow.
 * Cancel replaces the current path with CancelFlow.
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
  internal class ResetMatrixDataMethod : MethodPage
  {
    public ResetMatrixDataMethod(SOLRELIO.Util.ILogger logger)
      : base(logger)
    {
    }

    public override void OnNext(LoadNextCallback callback)
    {
      Wizard.SetButtonState(MethodPageButtonState.WaitingForIO);
      ItemValueCollection collection = new ItemValueCollection();
      collection.Add(new ItemValue("DiagnosticCode", 8));
      Controller.AsyncIO.WriteAsync(new OperationContext()
      {
        Priority = 1
      }, collection, (DeviceWriteCallback) (writeResponse =>
      {
        // Success also requires a non-null ResultCollection; callback then continues the existing
        // path unchanged.
        if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsGood(writeResponse.Status))
        {
          callback();
        }
        else
        {
          if (writeResponse != null && StatusCode.IsError(writeResponse.Status) && (Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null))
          {
            IntPtr intPtr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
            DTMPopupWindow.SetForegroundWindow(intPtr);
          }
          if (Wizard == null)
            return;
          // Leaves this page through the base class before the pages are cleared, and marks the
          // abort as a custom one.
          base.Leave();
          Wizard.RemoveAllPages();
          Wizard.IsCustomMethodAbort = true;
          Wizard.AddMethodPath("Process_Abort_Flow");
          callback();
        }
      }));
    }

    public override void OnCancel(LoadCancelCallback callback)
    {
      base.OnCancel(callback);
      Wizard.IsMethodAborted = false;
      Wizard.RemoveCurrentMethodPath();
      Wizard.AddMethodPath("CancelFlow");
      callback();
    }
  }
}
