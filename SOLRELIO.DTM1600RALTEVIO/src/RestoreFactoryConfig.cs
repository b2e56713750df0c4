/*
 * Asks whether to restore the device's factory configuration and acts on the Yes choice bound to
 * the page. Yes writes RestoreFactoryConfiguration = true at priority 1. A good result then adds
 * YesFlow, while a failed one shows any error messages, clears the pages and adds
 * Process_Abort_Flow. No adds NoFlow directly. Whatever the choice, the Yes and No items are reset
 * to false and the hot items are cleared, so the page starts unselected next time.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;
using System;
using System.Linq;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class RestoreFactoryConfig : MethodPage
    {
        public RestoreFactoryConfig(Logger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // A missing controller or device ends the method without invoking callback, so the
            // wizard does not move on.
            if (this.Controller == null || this.Controller.Device == null)
            {
                _Log.Error("RestoreFactoryConfig :: OnNext : Verification value is Null");
                return;
            }
            this.Wizard.SetButtonState(MethodPageButtonState.Cancel);
            this.Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Previous);
            // The choices come from the controller's bindable items; only the "Yes" entry decides
            // the branch, and the "No" entry is only reset further down.
            var userChoices = (this.Controller as WidgetController).BindableItemCollection;
            if(userChoices == null)
            {
                _Log.Error("RestoreFactoryConfig :: OnNext : dataItem value is Null");
                return;
            }
            // Convert.ToBoolean turns the bound value, for instance a bool true or the string
            // "True", into the branch flag; if the value is null it returns false, which takes the
            // No branch.
            var Yes = Convert.ToBoolean(userChoices["Yes"].UserValue);

            if( Yes == true)
            {
                SOLRELIO.Data.ItemValueCollection itemsToWrite = new SOLRELIO.Data.ItemValueCollection();
                itemsToWrite.Add(new SOLRELIO.Data.ItemValue("RestoreFactoryConfiguration", true));

                if (Controller.AsyncIO == null)
                {
                    _Log.Error("RestoreFactoryConfig :: OnNext : Verification value is Null");
                    return;
                }

                // The lambda below is the only place that advances the wizard for the Yes choice,
                // and it does so only on a non-null response with a result collection.
                Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext { Priority = 1 },
                                                         itemsToWrite,
                                                         (Client.WriteResponse writeResponse) =>
                                                         {
                                                             // The controller and device are checked again
                                                             // because the callback runs after the write; if
                                                             // either is gone, the wizard is not advanced.
                                                             if (this.Controller == null || this.Controller.Device == null)
                                                             {
                                                                 _Log.Error("RestoreFactoryConfig :: OnNext : Verification value is Null");
                                                                 return;
                                                             }
                                                             // Finish is set before the response is inspected, so
                                                             // it applies even when a null response returns below
                                                             // without invoking callback.
                                                             this.Wizard.SetButtonState(MethodPageButtonState.Finish);

                                                             if (writeResponse == null || writeResponse.ResultCollection == null)
                                                             {
                                                                 _Log.Error("RestoreFactoryConfig :: OnNext : WriteResponse value is Null");
                                                                 return;
                                                             }
                                                             if (SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status))
                                                             {
                                                                 this.Wizard.AddMethodPath("YesFlow");
                                                                callback();
                                                             }
                                                             else
                                                             {
                                                                 // Only error statuses go to
                                                                 // HandleErrorWarningMessages. The popup window is
                                                                 // brought to the foreground only when that call
                                                                 // returns true and a parent window exists, and other
                                                                 // non-good statuses go straight to the abort path.
                                                                 if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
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
                                                                 if (this.Wizard != null)
                                                                 {
                                                                     // All pages are removed so that Process_Abort_Flow
                                                                     // replaces the remaining wizard path.
                                                                     Wizard.RemoveAllPages();
                                                                     Wizard.AddMethodPath("Process_Abort_Flow");
                                                                    callback();
                                                                 }
                                                             }
                                                         });
            }
            else
            {
                // No leaves the device untouched and continues along NoFlow.
                if (this.Wizard != null)
                {
                    this.Wizard.AddMethodPath("NoFlow");
                    callback();
                }
            }

            // The Contains checks guard the reset, so a missing item is skipped. Both items end
            // false, which clears the selection for the next visit.
            if (userChoices.Contains("Yes"))
            {
                userChoices["Yes"].UserValue = false;
            }
            if (userChoices.Contains("No"))
            {
                userChoices["No"].UserValue = false;
            }
            if (this.Controller != null)
            {
                this.Controller.ClearAllHotItems();
            }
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
