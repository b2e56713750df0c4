/*
 * Resets the device's ED curve data when Next is pressed. It writes 1 to
 * ResetAllEDCurveInformation at priority 1, and the write callback either advances the wizard or
 * tears down its pages and routes to the abort flow. Cancel instead swaps the current path for
 * CancelFlow.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class ResetMatrixDataMethod : MethodPage
    {
        public ResetMatrixDataMethod(Logger logger) : base(logger)
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Leaves Cancel as the button state while the write is outstanding.
            Wizard.SetButtonState(MethodPageButtonState.Cancel);

            Data.ItemValueCollection itemsToWrite = new Data.ItemValueCollection();

            itemsToWrite.Add(new Data.ItemValue("ResetAllEDCurveInformation", 1));
            var context = new OperationContext();
            context.Priority = 1;
            Controller.AsyncIO.WriteAsync(context,
                  itemsToWrite,
                  (Client.WriteResponse writeResponse) =>
                  {
                      // Success needs a non-null response, a non-null result collection and a good
                      // status; a null response falls through to the abort branch.
                      if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsGood(writeResponse.Status))
                      {
                          callback();
                      }
                      else
                      {
                          if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                          {
                              if (Controller.HandleErrorWarningMessages(writeResponse))
                              {
                                  if (Controller.ParentWindow != null)
                                  {
                                      var wind = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                      DTM.DTMPopupWindow.SetForegroundWindow(wind);
                                  }
                              }
                          }
                          // Any non-good status reaches this point, including statuses that are
                          // not errors and so skip the message handling above. The page is left,
                          // all pages are removed and IsCustomMethodAbort is set before
                          // Process_Abort_Flow is queued.
                          if (this.Wizard != null)
                          {
                              base.Leave();
                              Wizard.RemoveAllPages();
                              Wizard.IsCustomMethodAbort = true;
                              Wizard.AddMethodPath("Process_Abort_Flow");
                              callback();
                          }
                      }
                  });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
