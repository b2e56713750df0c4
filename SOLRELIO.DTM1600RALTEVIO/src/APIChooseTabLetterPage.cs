/*
 * Handles the Next step of a wizard page. It reads which of five letter radio buttons is checked
 * and which boolean option flags are set in the bound data, derives a numeric table type from
 * them, and writes a chain of device parameters before moving the wizard on. OnNext stores the
 * wizard's callback and starts HandleAPIRefferal, which may first write the table type with a
 * fixed coefficient and then hands off to DataItemsWriteToDevice. Every write goes through
 * WriteCommandItems, which sends the whole shared itemValueCollection and reports success or
 * failure to a continuation. Each continuation clears that collection before adding the next
 * items, and only the last one picks the next method path and invokes the stored Next callback.
 */
using System;
using System.Linq;
using System.Windows;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.DTM;
namespace SOLRELIO.DTM1600RALTEVIO
{
    class APIChooseTabLetterPage : MethodPage
    {
        #region Private Fields
        /// <summary>
        /// Next callback saved by OnNext. It is invoked only at the end of the write chain or by
        /// the failure path in WriteCommandItems, so the wizard advances after the device writes
        /// rather than when OnNext returns.
        /// </summary>
        private LoadNextCallback _nextCallback;

        /// <summary>
        /// Shared buffer of items for the next write. WriteCommandItems sends everything in it, so
        /// each continuation clears it first, and items added without a clear in between, such as
        /// api_ctl_table_type, go out together in one request.
        /// </summary>
        private ItemValueCollection itemValueCollection = new ItemValueCollection();
        #endregion
        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public APIChooseTabLetterPage(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method we are overriding to do our own processing when the user clicks Next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Kept in a field because the write chain finishes later and its last continuation
            // needs this callback.
            _nextCallback = callback;
            HandleAPIRefferal();
            // Runs as soon as HandleAPIRefferal returns. That method does not wait for its write
            // callbacks, so this clear can happen before the writes finish.
            Controller.ClearAllHotItems(); 
        }

        /// <summary>
        /// This method is used to Handle API refferal
        /// </summary>
        private void HandleAPIRefferal()
        {
            // If any of these is missing, the method returns without writing or invoking the Next
            // callback, so the wizard does not advance.
            if (Controller == null || Controller.Device == null || Controller.BindableItemCollection == null)
            {
                _Log.Error(@"APIChooseTabLetterPage :: HandleAPIRefferal : Verification value is NULL");
                return;
            }
            // Empty when no letter is checked; then no case below matches and the switch assigns
            // no table type.
            string selectedLetter = GetAPILetterSelection();
            DataItemCollection dataCollection = Controller.BindableItemCollection;
            ItemValue ctlTableType = new ItemValue
            {
                Name= @"api_ctl_table_type"
            };
            // Added now but not written yet. It rides along with whichever write comes first:
            // either the coefficient write below or the first temperature unit write in
            // DataItemsWriteToDevice.
            itemValueCollection.Add(ctlTableType);
            // Each letter checks its own subset of option flags in a fixed priority order, and the
            // first flag that is present and true sets the value. If Five and Sixty are both true
            // under LetterA, the result is 17, not 129.
            switch (selectedLetter)
            {
                case @"LetterA":
                    if (dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection[@"Five"].UserValue))
                    {
                        ctlTableType.Value = 17;
                    }
                    else if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection[@"TwentyThree"].UserValue))
                    {
                        ctlTableType.Value = 49;
                    }
                    else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection[@"FifityThree"].UserValue))
                    {
                        ctlTableType.Value = 81;
                    }
                    else if (dataCollection.Contains("FifityNine") && Convert.ToBoolean(dataCollection[@"FifityNine"].UserValue))
                    {
                        ctlTableType.Value = 113;
                    }
                    else if (dataCollection.Contains("Sixty") && Convert.ToBoolean(dataCollection[@"Sixty"].UserValue))
                    {
                        ctlTableType.Value = 129;
                    }
                    break;
                case @"LetterB":
                    if (dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection[@"Five"].UserValue))
                    {
                        ctlTableType.Value = 18;
                    }
                    else if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection[@"TwentyThree"].UserValue))
                    {
                        ctlTableType.Value = 50;
                    }
                    else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection[@"FifityThree"].UserValue))
                    {
                        ctlTableType.Value = 82;
                    }
                    else if (dataCollection.Contains("FifityNine") && Convert.ToBoolean(dataCollection[@"FifityNine"].UserValue))
                    {
                        ctlTableType.Value = 114;
                    }
                    else if (dataCollection.Contains("Sixty") && Convert.ToBoolean(dataCollection[@"Sixty"].UserValue))
                    {
                        ctlTableType.Value = 130;
                    }
                    break;
                case @"LetterC":
                    // LetterC has only the Six, TwentyFour and FifityFour options, giving 36, 68
                    // or 100; these three values later select the AllThreePages path.
                    if (dataCollection.Contains("Six") && Convert.ToBoolean(dataCollection[@"Six"].UserValue))
                    {
                        ctlTableType.Value = 36;
                    }
                    else if (dataCollection.Contains("TwentyFour") && Convert.ToBoolean(dataCollection[@"TwentyFour"].UserValue))
                    {
                        ctlTableType.Value = 68;
                    }
                    else if (dataCollection.Contains("FifityFour") && Convert.ToBoolean(dataCollection[@"FifityFour"].UserValue))
                    {
                        ctlTableType.Value = 100;
                    }
                    break;
                case @"LetterD":
                    if (dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection[@"Five"].UserValue))
                    {
                        ctlTableType.Value = 19;
                    }
                    else if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection[@"TwentyThree"].UserValue))
                    {
                        ctlTableType.Value = 51;
                    }
                    else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection[@"FifityThree"].UserValue))
                    {
                        ctlTableType.Value = 83;
                    }
                    else if (dataCollection.Contains("FifityNine") && Convert.ToBoolean(dataCollection[@"FifityNine"].UserValue))
                    {
                        ctlTableType.Value = 115;
                    }
                    else if (dataCollection.Contains("Sixty") && Convert.ToBoolean(dataCollection[@"Sixty"].UserValue))
                    {
                        ctlTableType.Value = 131;
                    }
                    break;
                case @"LetterE":
                    // LetterE has no Five option but checks both the TwentyThree/FifityThree and
                    // TwentyFour/FifityFour flags.
                    if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection[@"TwentyThree"].UserValue))
                    {
                        ctlTableType.Value = 53;
                    }
                    else if (dataCollection.Contains("TwentyFour") && Convert.ToBoolean(dataCollection[@"TwentyFour"].UserValue))
                    {
                        ctlTableType.Value = 69;
                    }
                    else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection[@"FifityThree"].UserValue))
                    {
                        ctlTableType.Value = 85;
                    }
                    else if (dataCollection.Contains("FifityFour") && Convert.ToBoolean(dataCollection[@"FifityFour"].UserValue))
                    {
                        ctlTableType.Value = 101;
                    }
                    else if (dataCollection.Contains("FifityNine") && Convert.ToBoolean(dataCollection[@"FifityNine"].UserValue))
                    {
                        ctlTableType.Value = 117;
                    }
                    else if (dataCollection.Contains("Sixty") && Convert.ToBoolean(dataCollection[@"Sixty"].UserValue))
                    {
                        ctlTableType.Value = 133;
                    }
                    break;
            }

            // Only these eight results take the extra coefficient write: FifityThree under A, B, D
            // or E, FifityFour under C or E, and FifityNine or Sixty under E. The values 113, 114,
            // 115, 129, 130 and 131 from FifityNine or Sixty under A, B or D go straight to
            // DataItemsWriteToDevice.
            if (Convert.ToInt16(ctlTableType.Value) == 81 || Convert.ToInt16(ctlTableType.Value) == 82
                    || Convert.ToInt16(ctlTableType.Value) == 83 || Convert.ToInt16(ctlTableType.Value) == 85
                    || Convert.ToInt16(ctlTableType.Value) == 100 || Convert.ToInt16(ctlTableType.Value) == 101
                    || Convert.ToInt16(ctlTableType.Value) == 117 || Convert.ToInt16(ctlTableType.Value) == 133)
            {
                // Written in the same request as api_ctl_table_type, which is still in the
                // collection. For example, LetterB with FifityThree gives 82, so both items go out
                // together before the unit writes start.
                itemValueCollection.Add(new ItemValue("api_thermal_exp_coeff", 0.00056));
                WriteCommandItems((Firstcallback) =>
                {
                    // Cleared on both outcomes so the table type and coefficient are not sent
                    // again with the next write.
                    itemValueCollection.Clear();
                    // On failure WriteCommandItems has already switched the wizard to the abort
                    // flow, so the chain stops here.
                    if (!Firstcallback)
                        return;
                    DataItemsWriteToDevice(dataCollection, ctlTableType);
                });
            }
            else
            {
                // Here the collection still holds api_ctl_table_type, so it is written together
                // with TemperatureUnitCode1 in the first step of DataItemsWriteToDevice.
                DataItemsWriteToDevice(dataCollection, ctlTableType);
            }
        }

        /// <summary>
        /// This method is used to Write Data Items to Device
        /// </summary>
        /// <param name="dataCollection"></param>
        private void DataItemsWriteToDevice(DataItemCollection dataCollection, ItemValue ctlTableType)
        {
            // Picks one of four fixed value sets by the first true option pair: Five/Six, then
            // TwentyThree/TwentyFour, then FifityThree/FifityFour. The last branch covers
            // FifityNine, Sixty or no option. Each branch runs three chained writes, each started
            // only after the previous one reported success, and then sets the method path.
            if ((dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection[@"Five"].UserValue))
                    || (dataCollection.Contains("Six") && Convert.ToBoolean(dataCollection[@"Six"].UserValue)))
            {
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode1", 33));
                // First write of this branch: TemperatureUnitCode1, plus api_ctl_table_type if
                // HandleAPIRefferal has not already sent and cleared it.
                WriteCommandItems((Firstcallback) =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;
                    itemValueCollection.Add(new ItemValue("api_ref_temp", 60));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 104));
                    WriteCommandItems((Secondcallback) =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;
                        // Only this branch writes api_ref_pressure; the other branches send
                        // PressureUnitCode alone.
                        itemValueCollection.Add(new ItemValue("api_ref_pressure", 0));
                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 6));
                        WriteCommandItems((Thirdcallback) =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            // 36, 68 and 100 are the three LetterC results, so a LetterC choice
                            // leads to AllThreePages and the other table type values lead to
                            // TwoPages.
                            if (Convert.ToInt16(ctlTableType.Value) == 36
                                    || Convert.ToInt16(ctlTableType.Value) == 68
                                    || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                if (Wizard != null)
                                {
                                    // Existing pages are dropped before the chosen path is added.
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath(@"AllThreePages");
                                }
                            }
                            else
                            {
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath(@"TwoPages");
                                }
                            }
                            // Advances the wizard only after all three writes have succeeded.
                            _nextCallback.Invoke();
                        });
                    });
                });
            }
            else if ((dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection[@"TwentyThree"].UserValue))
                    || (dataCollection.Contains("TwentyFour") && Convert.ToBoolean(dataCollection[@"TwentyFour"].UserValue)))
            {
                // Same three-step chain as the branch above with different values: DensityUnitCode
                // 90 and no api_ref_pressure item.
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode1", 33));
                WriteCommandItems((Firstcallback) =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;
                    itemValueCollection.Add(new ItemValue("api_ref_temp", 60));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 90));
                    WriteCommandItems((Secondcallback) =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;
                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 6));
                        WriteCommandItems((Thirdcallback) =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            if (Convert.ToInt16(ctlTableType.Value) == 36
                                    || Convert.ToInt16(ctlTableType.Value) == 68
                                    || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                Wizard.AddMethodPath(@"AllThreePages");
                            }
                            else
                            {
                                Wizard.AddMethodPath(@"TwoPages");
                            }
                            _nextCallback.Invoke();
                        });
                    });
                });
            }
            else if ((dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection[@"FifityThree"].UserValue))
                    || (dataCollection.Contains("FifityFour") && Convert.ToBoolean(dataCollection[@"FifityFour"].UserValue)))
            {
                // This branch and the final one write the same unit codes and differ only in
                // api_ref_temp: 15 here and 20 in the final branch.
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode1", 32));
                WriteCommandItems((Firstcallback) =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;
                    itemValueCollection.Add(new ItemValue("api_ref_temp", 15));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 92));
                    WriteCommandItems((Secondcallback) =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;
                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 12));
                        WriteCommandItems((Thirdcallback) =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            if (Convert.ToInt16(ctlTableType.Value) == 36
                                    || Convert.ToInt16(ctlTableType.Value) == 68
                                    || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                Wizard.AddMethodPath(@"AllThreePages");
                            }
                            else
                            {
                                Wizard.AddMethodPath(@"TwoPages");
                            }
                            _nextCallback.Invoke();
                        });
                    });
                });

            }
            else
            {
                // Reached when none of Five, Six, TwentyThree, TwentyFour, FifityThree or
                // FifityFour is true, for example LetterA with FifityNine (table type 113) or no
                // letter checked at all.
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode1", 32));
                WriteCommandItems((Firstcallback) =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;
                    itemValueCollection.Add(new ItemValue("api_ref_temp", 20));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 92));
                    WriteCommandItems((Secondcallback) =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;
                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 12));
                        WriteCommandItems((Thirdcallback) =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            if (Convert.ToInt16(ctlTableType.Value) == 36
                                    || Convert.ToInt16(ctlTableType.Value) == 68
                                    || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                Wizard.AddMethodPath(@"AllThreePages");
                            }
                            else
                            {
                                Wizard.AddMethodPath(@"TwoPages");
                            }
                            _nextCallback.Invoke();
                        });

                    });
                });
            }
        }

        //Function to Write Command Items
        private void WriteCommandItems(LoadResultCallback callback)
        {
            // Returns without invoking the callback, so the chain stops here: the collection is
            // not cleared and the Next callback is not called.
            if (Controller == null || Controller.AsyncIO == null)
            {
                _Log.Error(@"APIChooseTabLetterPage :: WriteCommandItems : Controller is NUll");
                return;
            }
            // Sends every item currently in the shared collection in one request with priority 1;
            // the result arrives in the lambda below.
            Controller.AsyncIO.WriteAsync(new OperationContext {Priority = 1}, itemValueCollection, (writeResponse) =>
            {
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    // On success, hot items are cleared and the caller's continuation runs with
                    // true.
                    if (Controller != null)
                        Controller.ClearAllHotItems();
                    callback.Invoke(true);
                }
                else
                {
                    // The parent window is brought to the front only when the response is an error
                    // that HandleErrorWarningMessages reports as handled and a parent window
                    // exists.
                    if (writeResponse != null && Controller != null
                            && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse)
                            && Controller.ParentWindow != null)
                    {
                        IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(handle);
                    }
                    // The failure path ends the method. The page leaves and the wizard is switched
                    // to the Process_Abort_Flow path. The continuation gets false, so it clears
                    // the collection and stops, and the stored Next callback moves the wizard onto
                    // the abort path. With no Wizard, none of these steps runs.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath(@"Process_Abort_Flow");
                        callback.Invoke(false);
                        _nextCallback.Invoke();
                    }
                }
            });
        }

        /// <summary>
        /// This is method to get user selected API Letter
        /// </summary>
        /// <returns></returns>
        private string GetAPILetterSelection()
        {
            // Returns the first checked button in the listed order. It returns an empty string
            // when none is checked, a control is missing or not a radio button, or Controller is
            // null.
            var selection = string.Empty;
            string[] apiLetters = { @"LetterA", @"LetterB", @"LetterC", @"LetterD", @"LetterE" };

            foreach (string letter in apiLetters)
            {
                if (Controller == null)
                {
                    _Log.Error(@"APIChooseTabLetterPage :: GetAPILetterSelection : Controller is null");
                    return string.Empty;
                }
                // A control that is missing or of another type gives null and is skipped.
                SOLRELIORadioButton button = Controller.GetControl(letter) as SOLRELIORadioButton;
                if (button != null && button.IsChecked())
                {
                    selection = letter;
                    break;
                }
            }

            return selection;
        }

        /// <summary>
        /// Override OnCancel method to  handle page cancel event
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Unlike the write-failure path, cancel resets IsMethodAborted to false and replaces
            // only the current method path with CancelFlow before the callback lets the wizard
            // continue.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
        #endregion

        /// <summary>
        /// Continuation for one write step: true when the write status was good, false on failure.
        /// </summary>
        private delegate void LoadResultCallback(bool response);
    }
}
