/*
 * Turns the agency flags chosen earlier into the next wizard pages. For the Six and FifityFour
 * flags it also writes a fixed table-type value to the device at once. OnNext queues one method
 * path per true flag, in a fixed order, then calls callback without waiting for any write.
 * WriteHotItems runs its write in the background; if that write fails, it leaves the method and
 * replaces the pages with the abort flow.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Timers;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    internal class APIRefferalmethod : MethodPage
    {
        #region Consructor

        public APIRefferalmethod(ILogger logger)
            : base(logger)

        {
            _Log = logger;
        }

        #endregion

        #region MethodPage overrides

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            // Controller is cast to WidgetController to reach the flag collection, and each flag
            // below is read by name through its indexer.
            DataItemCollection AgencyCollection =(Controller as WidgetController).BindableItemCollection;

            //If 5 or 53 selected 
            if (Convert.ToBoolean(AgencyCollection["Five"].UserValue) || Convert.ToBoolean(AgencyCollection["FifityThree"].UserValue))
            {
                Wizard.AddMethodPath("FiveAndFivtyThreePage");
                
            }
            if (Convert.ToBoolean(AgencyCollection["TwentyThree"].UserValue))
            {
                Wizard.AddMethodPath("TwentyThreePage");
                
            }
            if (Convert.ToBoolean(AgencyCollection["TwentyFour"].UserValue))
            {
                Wizard.AddMethodPath("TwentyFourPage");
                
            }
            // Six and FifityFour both queue SixAndFifityFourPage and differ only in the value
            // written, 36 or 100. ClearAllHotItems runs right after the write has been started,
            // not after it completes.
            if (Convert.ToBoolean(AgencyCollection["Six"].UserValue))
            {
                Wizard.AddMethodPath("SixAndFifityFourPage");
                WriteHotItems(36);
                Controller.ClearAllHotItems();
            }
            if (Convert.ToBoolean(AgencyCollection["FifityFour"].UserValue))
            {
                Wizard.AddMethodPath("SixAndFifityFourPage");
                WriteHotItems(100);
                Controller.ClearAllHotItems();
            }
            // callback runs while any write started above may still be pending. The outcome of
            // that write affects the wizard only later, from its completion delegate.
            callback();
        }

        /// <summary>
        /// Sets the value on the controller's API2540CTLTableType item and sends that one name and
        /// value to the device. If the item is missing, it logs the problem and returns without
        /// writing.
        /// </summary>
        private void WriteHotItems(int value)
        {
            SOLRELIO.Data.DataItem hotItemAsyn = Controller.GetItem("API2540CTLTableType");
            if (hotItemAsyn == null)
            {
                _Log.Error("APIRefferalmethod :: APIChoosePage : API2540CTLTableType is NULL. Returning NULL");
                return;
            }
            hotItemAsyn.Value = value;
			//Write to transmitter
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue(hotItemAsyn.Name, hotItemAsyn.Value));
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemValueCollection, delegate(WriteResponse writeCompleted)
            {
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                    return;

                // On success only the hot items are cleared, because navigation was already handed
                // to callback in OnNext.
                if (StatusCode.IsGood(writeCompleted.Status))//Good
                {
                    _Log.Debug("APIRefferalmethod :: APIChoosePage : Write is sucessfull");
                    Controller.ClearAllHotItems();
                    return;
                }
                else if (StatusCode.IsError(writeCompleted.Status))
                {
                    _Log.Debug("APIRefferalmethod :: APIChoosePage : Write is failed");
                    bool bWarningOrErrorshown = Controller.HandleErrorWarningMessages(writeCompleted);

                    if (bWarningOrErrorshown && Controller.ParentWindow != null)
                    {
                        IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(hwnd);
                    }
                }
                // Every status that is not good reaches here. Logoff calls Leave, then the queued
                // pages are replaced with Process_Abort_Flow, and no callback is called on this
                // path.
                if (Wizard != null)
                {
                    Logoff();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                }
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            //On explicit cancel for Association path.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Wraps Leave, which the failed-write path calls before rerouting the wizard.
        /// </summary>
        private void Logoff()
        {
            Leave();
        }
        #endregion
    }
}
