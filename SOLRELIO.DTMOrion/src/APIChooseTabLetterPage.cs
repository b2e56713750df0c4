/*
 * Maps the user's letter choice and the agency flag chosen earlier in the wizard to one numeric
 * table-type value, then writes it to the device under API2540CTLTableType. OnNext hands off to
 * HandleAPIRefferal. That method reads the checked radio button through GetAPILetterSelection,
 * picks the value from the flags in Controller.BindableItemCollection, and starts an asynchronous
 * write. The wizard moves on only from the write's completion delegate. A good status clears the
 * hot items and advances; a status that is not good replaces the remaining pages with the abort
 * flow.
 */
using System;
using System.Linq;
using System.Windows;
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
    internal class APIChooseTabLetterPage : MethodPage
    {
        #region Consructor

        public APIChooseTabLetterPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion

        #region MethodPage overrides

        public override void OnNext(LoadNextCallback callback)
        {
            HandleAPIRefferal(callback);
        }

        //Record modification based on user selection.
        private void HandleAPIRefferal(LoadNextCallback callback)
        {
            // When any of these is null the method returns without calling callback, so the wizard
            // stays on this page and no write is issued.
            if (Controller == null || Controller.Device == null || Controller.BindableItemCollection == null)
                return;

            string apiLetterSelection = GetAPILetterSelection();
            DataItemCollection AgencyCollection = Controller.BindableItemCollection;

            //Write to the transmitter
            ItemValueCollection itemValueCollection = new ItemValueCollection();

            // The item is added to the collection before its Value is set. The switch below fills
            // in Value on this same instance, so the collection carries whatever the switch
            // assigns.
            ItemValue itemValue = new ItemValue()
            {
                Name = "API2540CTLTableType",
            };

            itemValueCollection.Add(itemValue);
            // Within each letter the flags are tested in a fixed order and the first true one
            // wins. Each test checks Contains first, so a flag that is not in the collection
            // counts as not selected. Example: LetterB with Five false and TwentyThree true writes
            // 50.
            switch (apiLetterSelection)
            {
                case "LetterA":
                    if (AgencyCollection.Contains("Five") && Convert.ToBoolean(AgencyCollection["Five"].UserValue))
                    {
                        itemValue.Value = 17;
                    }
                    else if (AgencyCollection.Contains("TwentyThree") && Convert.ToBoolean(AgencyCollection["TwentyThree"].UserValue))
                    {
                        itemValue.Value = 49;
                    }
                    else if (AgencyCollection.Contains("FifityThree") && Convert.ToBoolean(AgencyCollection["FifityThree"].UserValue))
                    {
                        itemValue.Value = 81;
                    }
                    break;
                case "LetterB":
                    if (AgencyCollection.Contains("Five") && Convert.ToBoolean(AgencyCollection["Five"].UserValue))
                    {
                        itemValue.Value = 18;
                    }
                    else if (AgencyCollection.Contains("TwentyThree") && Convert.ToBoolean(AgencyCollection["TwentyThree"].UserValue))
                    {
                        itemValue.Value = 50;
                    }
                    else if (AgencyCollection.Contains("FifityThree") && Convert.ToBoolean(AgencyCollection["FifityThree"].UserValue))
                    {
                        itemValue.Value = 82;
                    }

                    break;
                case "LetterC":
                    if (AgencyCollection.Contains("TwentyFour") && Convert.ToBoolean(AgencyCollection["TwentyFour"].UserValue))
                    {
                        itemValue.Value = 68;
                    }
                    break;
                case "LetterD":
                    if (AgencyCollection.Contains("Five") && Convert.ToBoolean(AgencyCollection["Five"].UserValue))
                    {
                        itemValue.Value = 19;
                    }
                    else if (AgencyCollection.Contains("TwentyThree") && Convert.ToBoolean(AgencyCollection["TwentyThree"].UserValue))
                    {
                        itemValue.Value = 51;
                    }
                    else if (AgencyCollection.Contains("FifityThree") && Convert.ToBoolean(AgencyCollection["FifityThree"].UserValue))
                    {
                        itemValue.Value = 83;
                    }
                    break;
                case "LetterE":
                    if (AgencyCollection.Contains("TwentyThree") && Convert.ToBoolean(AgencyCollection["TwentyThree"].UserValue))
                    {
                        itemValue.Value = 53;
                    }
                    else if (AgencyCollection.Contains("TwentyFour") && Convert.ToBoolean(AgencyCollection["TwentyFour"].UserValue))
                    {
                        itemValue.Value = 69;
                    }
                    break;
                // Reached for any unlisted letter, and also when no button is checked and
                // GetAPILetterSelection returns an empty string. Only the Six and FifityFour flags
                // are considered here, giving 36 or 100.
                default:
                    if (AgencyCollection.Contains("Six") && Convert.ToBoolean(AgencyCollection["Six"].UserValue))
                    {
                        itemValue.Value = 36;
                    }
                    else if (AgencyCollection.Contains("FifityFour") && Convert.ToBoolean(AgencyCollection["FifityFour"].UserValue))
                    {
                        itemValue.Value = 100;
                    }
                    break;
            }

            // The callback passed to OnNext is called only from this completion delegate, so page
            // navigation waits for the device to answer. A null response or result collection
            // returns without calling it.
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    return;

                // Hot items are cleared before callback runs, so they are already empty when the
                // wizard moves on.
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    Controller.ClearAllHotItems();
                    callback();
                    return;
                }
                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    // HandleErrorWarningMessages reports whether it showed a message, and the
                    // parent window is raised only when it did.
                    bool bWarningOrErrorshown = Controller.HandleErrorWarningMessages(writeResponse);
                    if (bWarningOrErrorshown && Controller.ParentWindow != null)
                    {
                        IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(hwnd);

                    }
                }

                // Every status that is not good reaches this point after any message, including a
                // status that is neither good nor error. The remaining pages are dropped,
                // IsCustomMethodAbort is set and Process_Abort_Flow is queued before callback.
                if (Wizard != null)
                {
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }

            });
        }

        /// <summary>
        /// Cancelling discards every queued page and queues CancelFlow before letting the wizard
        /// continue.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        /// <summary>
        /// Checks the five letter buttons in order A to E and returns the name of the first checked
        /// one. Controls that are missing or are not radio buttons are skipped, and when none is
        /// checked the empty string is returned.
        /// </summary>
        private string GetAPILetterSelection()
        {
            string letterSelection = string.Empty;
            SOLRELIO.Controls.SOLRELIORadioButton radiobtn;
            foreach (string letter in new string[] { "LetterA", "LetterB", "LetterC", "LetterD", "LetterE" })
            {
                radiobtn = Controller.GetControl(letter) as SOLRELIO.Controls.SOLRELIORadioButton;
                if (radiobtn != null && radiobtn.IsChecked())
                {
                    letterSelection = letter;
                    break;
                }
            }
            return letterSelection;
        }
        #endregion
    }
}
