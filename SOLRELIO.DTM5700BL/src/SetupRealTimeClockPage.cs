/*
 * Wizard page for the real-time clock. On entry it reads six clock items in a single request and
 * copies the results into the controller's items. On Next, a TimeZone user value of 33 appends
 * "WithTimeZoneFlow"; any other value appends "WithoutTimeZoneFlow". Pending edits are written
 * before the wizard advances. A failed write clears the pages and goes to "Process_Abort_Flow".
 * Cancel ends the wizard in "CancelFlow".
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// 4.1.6	Status RTC
    /// </summary>
    internal class SetupRealTimeClockPage : MethodPage
    {
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Type of ILogger</param>
        public SetupRealTimeClockPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// On entering the page
        /// </summary>
        public override void Enter()
        {
            // Without a controller, device or wizard, the page logs and returns without starting
            // the read.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("SetupRealTimeClockPage :: Enter : Controller or Device or Wizard is null");
                return;
            }
            else
            {
                // Buttons are enabled before the read, so Next works while the values are still
                // loading.
                Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                var items = new ItemCollection();
                items.Add(new Item("current_date"));
                items.Add(new Item("current_time"));
                items.Add(new Item("DayLight"));
                items.Add(new Item("last_clock_date"));
                items.Add(new Item("last_clock_time"));
                items.Add(new Item("TimeZone"));

                // All six items are read in one request with the controller's session ID.
                Controller.Device.ReadAsync(new OperationContext { SessionID = Controller.SessionID }, items, (readResponse) =>
                {
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("SetupRealTimeClockPage :: Enter : readResponse or readResponse.ResultCollection is null");
                        return;
                    }

                    if (StatusCode.IsError(readResponse.Status))
                    {
                        _Log.Error("SetupRealTimeClockPage :: Enter : readResponse is Bad");                      
                    }
                    else
                    {                      
                        // Copying the results into the controller's items is what fills the page.
                        // On an error status the items keep their earlier values.
                        Controller.UpdateItemsValue(readResponse.ResultCollection);
                       
                    }
                    
                }
                );
               

              
            }
        }

        /// <summary>
        /// Appends the forward path name on basis of the user value.
        /// </summary>
        /// <param name="callback">method with no parameters that returns Void(doesn't returns nothing)</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // These guards return without invoking the callback, so the wizard stays on this page.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("SetupRealTimeClockPage :: OnNext : Controller or Wizard is null");
                return;
            }
            //set data and build forward path
            ushort outputTypeValue;

            DataItem outputType = Controller.GetItem("TimeZone");
            // Unlike the printer page, a missing TimeZone value does not advance: the buttons are
            // enabled again and the callback is not invoked.
            if (outputType == null || outputType.UserValue == null)
            {
                _Log.Error("SetupRealTimeClockPage :: OnNext : outputType or outputType.Value is null");
                Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                return;
            }
            else if (!(ushort.TryParse(outputType.UserValue.ToString(), out outputTypeValue)))
            {
                // Text that is not a number in the 0..65535 range logs and returns, with no
                // callback and no change to the buttons.
                _Log.Error("SetupRealTimeClockPage :: OnNext : outputType or outputType.Value is false");
                return;
            }
            else
            {
                // Only the exact value 33 takes "WithTimeZoneFlow"; for example, 0 or 32 take
                // "WithoutTimeZoneFlow".
                Wizard.AddMethodPath(outputTypeValue == 33 ? "WithTimeZoneFlow" : "WithoutTimeZoneFlow");
                // Buttons stay disabled while a write may be pending; both the clean route and the
                // successful write enable them again.
                Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
                // Only a dirty controller sends a write; otherwise the wizard advances at once
                // along the path chosen above.
                if (Controller.IsDirty)
                {
                    //To write data and proceed
                    Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, (writeCompleted) =>
                    {
                        if (Controller == null || Controller.Device == null || Wizard == null)
                        {
                            _Log.Error("SetupRealTimeClockPage :: OnNext : Controller or Device or Wizard is null");
                            return;
                        }
                        // Check the response from device for WriteAsync
                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            // Hot items are cleared only after a good write, so later pages do not
                            // send the same edits again.
                            _Log.Info("SetupRealTimeClockPage :: OnNext : Write Value Successful");
                            Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                            Controller.ClearAllHotItems();
                            callback.Invoke();
                        }
                        else
                        {
                            // This is logged for a null response too, and both cases then take the
                            // abort route below.
                            _Log.Error("SetupRealTimeClockPage :: OnNext : Write Value UnSuccessful");
                            if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                            {
                                if (Controller.HandleErrorWarningMessages(writeCompleted))
                                {
                                    if (Controller.ParentWindow != null)
                                    {
                                        var window = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTM.DTMPopupWindow.SetForegroundWindow(window);
                                    }
                                }
                            }
                            if (Wizard != null)
                            {
                                // Leave runs before the pages are cleared, and the callback then
                                // moves the wizard into the abort path with the buttons still
                                // disabled.
                                Leave();   
                                Wizard.RemoveAllPages();
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    });
                }
                else
                {
                    // This covers a clean page, where there are no edits to write.
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                    callback.Invoke();
                }

            }
        }

        /// <summary>
        /// Overriding  the OnCancel method
        /// </summary>
        /// <param name="callback">Type of LoadCancelCallback delegate</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Same cancel sequence as the printer pages: abort flag, clear all pages,
            // "CancelFlow", then the callback.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }    

        #endregion
    }
}
