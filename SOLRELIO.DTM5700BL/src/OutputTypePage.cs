/*
 * Turns the output type the user picked into the next wizard method path, then moves on to the
 * next page. If the controller holds unsaved changes, it first writes them to the device. OnNext
 * parses the "OutputType" user value as an unsigned number and adds the matching flow path. When
 * the controller is dirty, it disables the buttons and writes the hot items asynchronously. A good
 * write re-enables the buttons and advances the wizard; any other result replaces the remaining
 * pages with the abort path. OnCancel swaps the remaining pages for the cancel path.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class OutputTypePage : MethodPage
    {
        public OutputTypePage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #region Main_Method

         public override void OnNext(UI.LoadNextCallback callback)
        {
            // Returning here never invokes the callback, so the wizard does not advance.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("OutputTypePage :: OnNext : Controller or Device or Wizard is null");
                return;
            }

            ushort outputSettingValue;
            IDataItem outputType = Controller.GetItem("OutputType");

            // With no user value, the callback still runs but no method path is added for this
            // choice.
            if (outputType == null || outputType.UserValue == null)
            {
                _Log.Error("OutputTypePage :: OnNext : outputType or outputType.Value is null");             
                callback.Invoke();
                return;
            }

            // The value's string form must parse as 0–65535. For example, "3" gives 3, which
            // selects LiquidFlow. Text that does not parse returns without invoking the callback.
            if (!ushort.TryParse(outputType.UserValue.ToString(), out outputSettingValue))
            {
                _Log.Error("OutputTypePage :: OnNext : outputType or outputType.Value is false"); 
                return;
            }

            // Several codes share one flow: 1 and 3 go to LiquidFlow, and 2, 4 and 6 go to
            // NetOilFlow. Values outside 0–6 add no path, but the page still continues.
            switch (outputSettingValue)
            {
                    // Disable Flow
                case 0:
                    Wizard.AddMethodPath(DTMMethodPath.DisableFlow.ToString());
                    break;
                    // Liquid Flow
                case 1:
                case 3:
                    Wizard.AddMethodPath(DTMMethodPath.LiquidFlow.ToString());
                    break;
                    // Net Oil Flow
                case 2:
                case 4:
                case 6:
                    Wizard.AddMethodPath(DTMMethodPath.NetOilFlow.ToString());
                    break;
                    // Gas Flow
                case 5:
                    Wizard.AddMethodPath(DTMMethodPath.GasFlow.ToString());                    
                    break;
            }            

            // Keeps the user from pressing a button again while a write may be pending; both later
            // branches enable it again, or hand over to the abort path.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            // A device write happens only when edited values are pending; otherwise the page
            // continues at once.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted =>
                {
                    // The write completes later, so the page state is checked again before it is
                    // used.
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("OutputTypePage :: OnNext : Controller or Device or Wizard is null");
                        return;
                    }

                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("OutputTypePage :: OnNext : Write Value Successfull");
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        // Clearing the hot items after a good write keeps the next page from
                        // writing the same values again.
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                        return;
                    }

                    if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        _Log.Info("OutputTypePage :: OnNext : Write Value UnSuccessfull");

                        // The parent window is raised only when the error handler reports that it
                        // showed a message.
                        if (Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(ptr);
                            }                            
                        }
                    }

                    // This is reached by an error status, a null result or any other non-good
                    // status. In each case the remaining pages are dropped and the abort flow is
                    // queued.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath(DTMMethodPath.Process_Abort_Flow.ToString());
                        callback.Invoke();
                        return;
                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback.Invoke();
            }
        }

        #endregion

        #region Cancel_Method

         public override void OnCancel(UI.LoadCancelCallback callback)
        {
            // The base cancel runs first. After it, the abort flag is set so later logic treats
            // this as a user abort, and the pages are replaced with the cancel path.
            base.OnCancel(callback);
              
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath(DTMMethodPath.CancelFlow.ToString());
            callback.Invoke();
        }

        #endregion
    }
}
