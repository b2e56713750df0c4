/*
 * Runs when the user presses Next on a page offering the letter choices LetterA to LetterE. It
 * turns the checked letter radio button and the checked option item into an api_ctl_table_type
 * code, then writes that code and related values to the device in a chain of writes. OnNext stores
 * the wizard callback. HandleAPIRefferal picks the code and may add a thermal coefficient write,
 * then DataItemsWriteToDevice writes unit and reference values in three ordered batches and
 * chooses the wizard's next method path. Every write goes through WriteCommandItems, which sends
 * the whole shared itemValueCollection; each completion callback clears it before the next batch
 * is added. A failed write switches the wizard to an abort path.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Wizard page whose Next step performs device writes; the wizard is advanced later, through
    /// the stored callback, not when OnNext returns.
    /// </summary>
    class APIChooseTabLetterPage : MethodPage
    {
        /// <summary>
        /// Set by OnNext and invoked after the last write of a successful chain, or by
        /// WriteCommandItems after a failed write has queued the abort path.
        /// </summary>
        private LoadNextCallback _nextCallback;

        // data we need to write to pressure transmitter
        private readonly SOLRELIO.Data.ItemValueCollection itemValueCollection = new SOLRELIO.Data.ItemValueCollection();


        #region Constructors

        /// <summary>
        /// Constructor for APIChooseTabLetterPage 
        /// </summary>
        /// <param name="logger"></param>
        public APIChooseTabLetterPage(ILogger logger)
            : base(logger)
        {
            // Stores the logger in _Log, which every error branch of this page writes to.
            _Log = logger;
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Stores the callback before starting the writes because the write callbacks, not this
        /// method, advance the wizard. If HandleAPIRefferal returns early, the callback is not
        /// invoked here.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            _nextCallback = callback;

            HandleAPIRefferal();
            // Runs as soon as HandleAPIRefferal returns, whether or not the write chain it started
            // has reported back; successful writes also clear hot items inside WriteCommandItems.
            Controller.ClearAllHotItems();
        }

        /// <summary>
        /// Maps the checked letter and the first checked option item to a table code; for example,
        /// LetterB with TwentyThree checked gives 50. Codes 81, 82, 83, 85, 100, 101, 117 and 133
        /// first get a write of api_thermal_exp_coeff 0.00056 together with the table code. Every
        /// other code goes straight to DataItemsWriteToDevice, where the table code is still in the
        /// buffer and goes out with the first batch.
        /// </summary>
        private void HandleAPIRefferal()
        {
            // Both early returns only log: no write is started and _nextCallback is not called.
            if (Controller == null || Controller.Device == null || Controller.BindableItemCollection == null)
            {
                _Log.Error("APIChooseTabLetterPage :: HandleAPIRefferal : Verification value is NULL");
                return;
            }

            // Empty when no letter radio button is checked or Controller is null.
            string selectedLetter = GetAPILetterSelection();
            if (string.IsNullOrEmpty(selectedLetter))
            {
                _Log.Error("APIChooseTabLetterPage :: HandleAPIRefferal : Verification value is NULL");
                return;
            }

            // May be null; DataItemsWriteToDevice treats a null item the same as a value other
            // than 1.
            DataItem pressComp = Controller.GetItem("PressureCompensation");
            DataItemCollection dataCollection = Controller.BindableItemCollection;
            ItemValue ctlTableType = new ItemValue { Name = "api_ctl_table_type" };
            // Added before the switch so the table code is part of the next write; its Value is
            // filled in by the switch below.
            itemValueCollection.Add(ctlTableType);
         
            // Within each letter, the option items are tested in a fixed order and the first whose
            // UserValue converts to true wins. A letter with no matching option leaves Value
            // unset.
            switch (selectedLetter)
            {

                case "LetterA":
                    {

                        if (dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection["Five"].UserValue))
                        {
                            ctlTableType.Value = 17;
                        }
                        else if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection["TwentyThree"].UserValue))
                        {
                            ctlTableType.Value = 49;
                        }
                        else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection["FifityThree"].UserValue))
                        {
                            ctlTableType.Value = 81;
                        }

                        break;
                    }

                case "LetterB":
                    {
                        if (dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection["Five"].UserValue))
                        {
                            ctlTableType.Value = 18;
                        }
                        else if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection["TwentyThree"].UserValue))
                        {
                            ctlTableType.Value = 50;
                        }
                        else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection["FifityThree"].UserValue))
                        {
                            ctlTableType.Value = 82;
                        }

                        break;
                    }

                // LetterC tests Six, TwentyFour and FifityFour rather than the Five, TwentyThree
                // and FifityThree items used by LetterA, LetterB and LetterD.
                case "LetterC":
                    {
                        if (dataCollection.Contains("Six") && Convert.ToBoolean(dataCollection["Six"].UserValue))
                        {
                            ctlTableType.Value = 36;
                        }
                        else if (dataCollection.Contains("TwentyFour") && Convert.ToBoolean(dataCollection["TwentyFour"].UserValue))
                        {
                            ctlTableType.Value = 68;
                        }
                        else if (dataCollection.Contains("FifityFour") && Convert.ToBoolean(dataCollection["FifityFour"].UserValue))
                        {
                            ctlTableType.Value = 100;
                        }

                        break;
                    }

                case "LetterD":
                    {
                        if (dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection["Five"].UserValue))
                        {
                            ctlTableType.Value = 19;
                        }
                        else if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection["TwentyThree"].UserValue))
                        {
                            ctlTableType.Value = 51;
                        }
                        else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection["FifityThree"].UserValue))
                        {
                            ctlTableType.Value = 83;
                        }

                        break;
                    }

                // LetterE has six options, yielding 53, 69, 85, 101, 117 or 133, and has no Five
                // or Six choice.
                case "LetterE":
                    {
                        if (dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection["TwentyThree"].UserValue))
                        {
                            ctlTableType.Value = 53;
                        }
                        else if (dataCollection.Contains("TwentyFour") && Convert.ToBoolean(dataCollection["TwentyFour"].UserValue))
                        {
                            ctlTableType.Value = 69;
                        }
                        else if (dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection["FifityThree"].UserValue))
                        {
                            ctlTableType.Value = 85;
                        }
                        else if (dataCollection.Contains("FifityFour") && Convert.ToBoolean(dataCollection["FifityFour"].UserValue))
                        {
                            ctlTableType.Value = 101;
                        }
                        else if (dataCollection.Contains("FifityNine") && Convert.ToBoolean(dataCollection["FifityNine"].UserValue))
                        {
                            ctlTableType.Value = 117;
                        }
                        else if (dataCollection.Contains("Sixty") && Convert.ToBoolean(dataCollection["Sixty"].UserValue))
                        {
                            ctlTableType.Value = 133;
                        }

                        break;
                    }
            }

            // Example: LetterE with FifityNine gives 117, which is listed, so the table code and
            // the coefficient are written together before the unit batches.
            if (Convert.ToInt16(ctlTableType.Value) == 81 ||
                Convert.ToInt16(ctlTableType.Value) == 82 ||
                Convert.ToInt16(ctlTableType.Value) == 83 ||
                Convert.ToInt16(ctlTableType.Value) == 85 ||
                Convert.ToInt16(ctlTableType.Value) == 100 ||
                Convert.ToInt16(ctlTableType.Value) == 101 ||
                Convert.ToInt16(ctlTableType.Value) == 117 ||
                Convert.ToInt16(ctlTableType.Value) == 133)
            {
                itemValueCollection.Add(new ItemValue("api_thermal_exp_coeff", 0.00056));

                // The anonymous callback clears the buffer so the unit batches start empty. On
                // failure it stops, and WriteCommandItems has already set up the abort flow.
                WriteCommandItems(delegate(bool Firstcallback)
                    {

                        itemValueCollection.Clear();
                        if (!Firstcallback)
                            return;

                        DataItemsWriteToDevice(dataCollection, ctlTableType, pressComp);
                    });

            }
            else
            {
                // Example: LetterA with Five gives 17, which is not listed, so the table code
                // stays in the buffer and is sent with TemperatureUnitCode 33 in the first batch.
                DataItemsWriteToDevice(dataCollection,ctlTableType, pressComp);
            }
        }


        /// <summary>
        /// Chooses one of four value sets by option group, tested in order: Five or Six, then
        /// TwentyThree or TwentyFour, then FifityThree or FifityFour, then anything else. Each set
        /// is written as three nested batches: the temperature unit; then the reference temperature
        /// with the density unit; then the pressure unit. Each batch starts only from the previous
        /// batch's success callback. After the third batch, the table code and device state select
        /// the wizard method path, and _nextCallback advances the wizard.
        /// </summary>
        private void DataItemsWriteToDevice(DataItemCollection dataCollection, ItemValue ctlTableType, DataItem pressComp)
        {
            // Read up front so the final callback can compare the device software revision against
            // 13.
            DataItem SoftVersion = Controller.GetItem("Model700SoftwareRevision");

            // The group is chosen again from the option items, not from the table code; for
            // example, LetterE with TwentyThree (code 53) uses the second group.
            if ((dataCollection.Contains("Five") && Convert.ToBoolean(dataCollection["Five"].UserValue)) || 
                (dataCollection.Contains("Six") && Convert.ToBoolean(dataCollection["Six"].UserValue)))
            {
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode", 33));

                WriteCommandItems(Firstcallback =>
                {
                    // Each nested callback clears the buffer on every completion, and a false
                    // result ends the chain, so the batches never mix.
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;

                    itemValueCollection.Add(new ItemValue("api_ref_temp", 60));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 104));

                    WriteCommandItems(Secondcallback =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;

                        // api_ref_pressure is written only in this first group.
                        itemValueCollection.Add(new ItemValue("api_ref_pressure", 0));
                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 6));

                        WriteCommandItems(Thirdcallback =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            // Codes 36, 68 and 100 come from LetterC and select AllThreePages;
                            // every other code selects TwoPages. This group does no revision
                            // check, and it removes the queued pages first.
                            if (Convert.ToInt16(ctlTableType.Value) == 36 || Convert.ToInt16(ctlTableType.Value) == 68 || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();

                                    Wizard.AddMethodPath("AllThreePages");
                                }
                            }
                            else
                            {
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();

                                    Wizard.AddMethodPath("TwoPages");
                                }
                            }

                            // Reached only after all three batches succeeded.
                            _nextCallback();
                        });

                    });

                });

            }
            else if ((dataCollection.Contains("TwentyThree") && Convert.ToBoolean(dataCollection["TwentyThree"].UserValue)) ||
                (dataCollection.Contains("TwentyFour") && Convert.ToBoolean(dataCollection["TwentyFour"].UserValue)))
            {
                // Differs from the first group in DensityUnitCode 90 and in writing no
                // api_ref_pressure value.
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode", 33));

                WriteCommandItems(Firstcallback =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;

                    itemValueCollection.Add(new ItemValue("api_ref_temp", 60));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 90));

                    WriteCommandItems(Secondcallback =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;

                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 6));

                        WriteCommandItems(Thirdcallback =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            // Codes 36, 68 or 100 give AllThreePages. The LetterE codes go through
                            // the revision test below, and anything else gives TwoPages.
                            if (Convert.ToInt16(ctlTableType.Value) == 36 || Convert.ToInt16(ctlTableType.Value) == 68 || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                Wizard.AddMethodPath("AllThreePages");
                            }
                            else if (Convert.ToInt16(ctlTableType.Value) == 53 || Convert.ToInt16(ctlTableType.Value) == 69 ||
                                     Convert.ToInt16(ctlTableType.Value) == 85 || Convert.ToInt16(ctlTableType.Value) == 101 || Convert.ToInt16(ctlTableType.Value) == 117 || Convert.ToInt16(ctlTableType.Value) == 133)
                            {
                                // A missing Controller, Device, Wizard, revision item or revision
                                // value falls back to TwoPages.
                                if ((Controller != null && Controller.Device != null && Wizard != null && SoftVersion != null) && SoftVersion.Value != null)
                                {
                                    // Example: revision 13 with PressureCompensation value 1 gives
                                    // ThreePages. Revision 13 with any other value, or with no
                                    // such item, gives FourPages. Revision 12 gives TwoPages.
                                    if (Convert.ToInt16(SoftVersion.Value) >= 13)
                                    {
                                        if (pressComp != null)
                                        {
                                            if (Convert.ToInt16(pressComp.Value) == 1)
                                            {
                                                Wizard.AddMethodPath("ThreePages");
                                            }
                                            else
                                            {
                                                Wizard.AddMethodPath("FourPages");
                                            }
                                        }
                                        else
                                        {
                                            Wizard.AddMethodPath("FourPages");
                                        }
                                    }
                                    else
                                    {
                                        Wizard.AddMethodPath("TwoPages");
                                    }
                                }
                                else
                                {
                                    Wizard.AddMethodPath("TwoPages");
                                }
                            }
                            else
                            {
                                Wizard.AddMethodPath("TwoPages");
                            }

                            _nextCallback();
                        });

                    });

                });

            }
            else if ((dataCollection.Contains("FifityThree") && Convert.ToBoolean(dataCollection["FifityThree"].UserValue)) ||
                (dataCollection.Contains("FifityFour") && Convert.ToBoolean(dataCollection["FifityFour"].UserValue)))
            {
                // This group writes TemperatureUnitCode 32, api_ref_temp 15, DensityUnitCode 92
                // and PressureUnitCode 12, with the same path selection as the second group.
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode", 32));

                WriteCommandItems(Firstcallback =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;

                    itemValueCollection.Add(new ItemValue("api_ref_temp", 15));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 92));

                    WriteCommandItems(Secondcallback =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;

                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 12));

                        WriteCommandItems(Thirdcallback =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            if (Convert.ToInt16(ctlTableType.Value) == 36 || Convert.ToInt16(ctlTableType.Value) == 68 || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                Wizard.AddMethodPath("AllThreePages");
                            }
                            else if (Convert.ToInt16(ctlTableType.Value) == 53 || Convert.ToInt16(ctlTableType.Value) == 69 ||
                                     Convert.ToInt16(ctlTableType.Value) == 85 || Convert.ToInt16(ctlTableType.Value) == 101 || Convert.ToInt16(ctlTableType.Value) == 117 || Convert.ToInt16(ctlTableType.Value) == 133)
                            {
                                if ((Controller != null && Controller.Device != null && Wizard != null && SoftVersion != null) && SoftVersion.Value != null)
                                {
                                    if (Convert.ToInt16(SoftVersion.Value) >= 13)
                                    {
                                        if (pressComp != null)
                                        {
                                            if (Convert.ToInt16(pressComp.Value) == 1)
                                            {
                                                Wizard.AddMethodPath("ThreePages");
                                            }
                                            else
                                            {
                                                Wizard.AddMethodPath("FourPages");
                                            }
                                        }
                                        else
                                        {
                                            Wizard.AddMethodPath("FourPages");
                                        }
                                    }
                                    else
                                    {
                                        Wizard.AddMethodPath("TwoPages");
                                    }
                                }
                                else
                                {
                                    Wizard.AddMethodPath("TwoPages");
                                }
                            }
                            else
                            {
                                Wizard.AddMethodPath("TwoPages");
                            }

                            _nextCallback();
                        });

                    });

                });

            }
            else
            {
                // Reached when none of Five, Six, TwentyThree, TwentyFour, FifityThree or
                // FifityFour is checked, for example LetterE with FifityNine or Sixty. It uses the
                // previous group's codes except api_ref_temp 20.
                itemValueCollection.Add(new ItemValue("TemperatureUnitCode", 32));

                WriteCommandItems(Firstcallback =>
                {
                    itemValueCollection.Clear();
                    if (!Firstcallback)
                        return;

                    itemValueCollection.Add(new ItemValue("api_ref_temp", 20));
                    itemValueCollection.Add(new ItemValue("DensityUnitCode", 92));

                    WriteCommandItems(Secondcallback =>
                    {
                        itemValueCollection.Clear();
                        if (!Secondcallback)
                            return;

                        itemValueCollection.Add(new ItemValue("PressureUnitCode", 12));

                        WriteCommandItems(Thirdcallback =>
                        {
                            itemValueCollection.Clear();
                            if (!Thirdcallback)
                                return;

                            if (Convert.ToInt16(ctlTableType.Value) == 36 || Convert.ToInt16(ctlTableType.Value) == 68 || Convert.ToInt16(ctlTableType.Value) == 100)
                            {
                                Wizard.AddMethodPath("AllThreePages");
                            }
                            else if (Convert.ToInt16(ctlTableType.Value) == 53 || Convert.ToInt16(ctlTableType.Value) == 69 ||
                                     Convert.ToInt16(ctlTableType.Value) == 85 || Convert.ToInt16(ctlTableType.Value) == 101 || Convert.ToInt16(ctlTableType.Value) == 117 || Convert.ToInt16(ctlTableType.Value) == 133)
                            {
                                if ((Controller != null && Controller.Device != null && Wizard != null && SoftVersion != null) && SoftVersion.Value != null)
                                {
                                    if (Convert.ToInt16(SoftVersion.Value) >= 13)
                                    {
                                        if (pressComp != null)
                                        {
                                            if (Convert.ToInt16(pressComp.Value) == 1)
                                            {
                                                Wizard.AddMethodPath("ThreePages");
                                            }
                                            else
                                            {
                                                Wizard.AddMethodPath("FourPages");
                                            }
                                        }
                                        else
                                        {
                                            Wizard.AddMethodPath("FourPages");
                                        }
                                    }
                                    else
                                    {
                                        Wizard.AddMethodPath("TwoPages");
                                    }
                                }
                                else
                                {
                                    Wizard.AddMethodPath("TwoPages");
                                }
                            }
                            else
                            {
                                Wizard.AddMethodPath("TwoPages");
                            }

                            _nextCallback();
                        });

                    });

                });
            }

        }

        /// <summary>
        /// true means the write completed with a good status; false is passed only after the abort
        /// path has been queued.
        /// </summary>
        private delegate void LoadResultCallback(bool response);

        /// <summary>
        /// This method is used to write device data.
        /// </summary>
        private void WriteCommandItems(LoadResultCallback callback)
        {
            // Returns without calling the callback, so the chain stops with neither the success
            // handling nor the abort handling.
            if (Controller == null || Controller.AsyncIO == null)
            {
                _Log.Error("APIChooseTabLetterPage :: WriteCommandItems : Controller is NUll");
                return;
            }

            // Sends the current contents of the shared itemValueCollection at priority 1. Callers
            // fill the buffer before calling and clear it in their callback.
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate(WriteResponse writeResponse)
                {
                    // A null response counts as a failure.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        if (Controller != null)
                        {
                            Controller.ClearAllHotItems();
                        }
                       
                        // Hot items are cleared before the callback, so they are already cleared
                        // when the next batch is started.
                        callback(true);
                    }
                    else
                    {
                        // Error messages are shown only for an error status; when
                        // HandleErrorWarningMessages returns true, the parent window is brought to
                        // the front through its native handle.
                        if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status))
                        {
                            if (Controller.HandleErrorWarningMessages(writeResponse))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr wnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(wnd);
                                }
                            }
                        }

                        // Without a Wizard nothing further runs, and neither callback fires.
                        if (Wizard != null)
                        {
                            Leave();

                            Wizard.RemoveAllPages();

                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");

                            // callback(false) lets the caller clear the buffer and return;
                            // _nextCallback then moves the wizard into Process_Abort_Flow.
                            callback(false);
                            _nextCallback();
                        }
                    }
                });
        }

        /// <summary>
        /// Checks the radio buttons LetterA to LetterE in that order and returns the name of the
        /// first checked one. Controls that are missing or are not SOLRELIORadioButton are skipped.
        /// Returns an empty string when none is checked or Controller is null.
        /// </summary>
        private string GetAPILetterSelection()
        {
            string selectedLetter = string.Empty;

            foreach (string optChoose in new[] { "LetterA", "LetterB", "LetterC", "LetterD", "LetterE" })
            {
                if (Controller == null)
                {
                    _Log.Error("APIChooseTabLetterPage :: GetAPILetterSelection : Controller is null");
                    return string.Empty;
                }

                SOLRELIORadioButton rdoChoose = Controller.GetControl(optChoose) as SOLRELIORadioButton;
                if (rdoChoose != null && rdoChoose.IsChecked())
                {
                    selectedLetter = optChoose;
                    break;
                }
            }

            return selectedLetter;
        }

     
        /// <summary>
        /// Lets the base class handle the cancellation first, then clears IsMethodAborted and
        /// replaces the current method path with CancelFlow before confirming through the callback.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");

            callback();
        }
        #endregion Methods
    }
}
