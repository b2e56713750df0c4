/*
 * Ends the mA Output 2 step. It queues the Channel C flow that matches the license, drops a
 * pending flow-cutoff edit unless the HART secondary variable code is in a fixed set, and writes
 * the remaining hot items when dirty. A good write, or no write at all, sets the buttons to DIRTY
 * and invokes the callback. A null or non-good response replaces the pages with the abort flow,
 * and OnCancel marks a custom abort and replaces all pages with the cancel flow.
 */
namespace SOLRELIO.DTM5700BL
{
    using System;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Client;
    using SOLRELIO.Common;

    /// <summary>
    /// This class handles IO Options - mA Output 2 Action
    /// </summary>
    internal class IOmAOutput2Page : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the IOmAOutput2Page class.
        /// </summary>
        /// <param name = "logger">Logger object.</param>
        public IOmAOutput2Page(ILogger logger)
        : base(logger)
        {
            this._Log = logger;
        }

        /// <inheritdoc />
        public override void OnNext(LoadNextCallback callback)
        {
            // Wizard is also required, since every route below uses it; if any of the three is
            // missing, the callback is not invoked.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("IOmAOutput2Page :: OnNext :Verification value is Null");
                return;
            }

            // Invalid hot items keep the page open: a dialog is shown, the window is brought
            // forward and the buttons are set to DIRTY, with no callback.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }

                Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
                return;
            }

            // The Channel C path is appended without clearing the pages, so it stays queued when
            // the write succeeds or nothing is dirty.
            if (this.Controller.Device.IsFeatureEnabled("IsChannelCLicensed"))
            {
                this.Wizard.AddMethodPath("ChannelCFlow");
            }
            else
            {
                this.Wizard.AddMethodPath("ChannelCNotLicensedFlow");
            }

            // Starts at -1, so a missing item or value counts as outside the kept set.
            // short.TryParse sets the result to 0 when parsing fails, and 0 is in the kept set.
            // For example, a code of 5 keeps the cutoff edit, while a code of 1 or a missing item
            // clears it.
            short hartValue = -1;
            EnumDataItem hartVariable = this.Controller.GetItem("SecondaryVariableCodeHART") as EnumDataItem;
            if (hartVariable != null && hartVariable.Value != null)
            {
                short.TryParse(hartVariable.Value.ToString(), out hartValue);
            }

            ItemValueCollection items = this.Controller.GetHotItems();
            // The cutoff edit is cleared only when it is pending and the code is none of 0, 5, 16,
            // 23, 26, 29, 62 or 91.
            if (items != null && items.Contains("FlowCutoffForSecondaryMaOutput") &&
               (hartValue != 0 && hartValue != 5 && hartValue != 16 && hartValue != 23 && hartValue != 26 && hartValue != 29 && hartValue != 62 && hartValue != 91))
            {
                Controller.ClearHotItem("FlowCutoffForSecondaryMaOutput");
            }

            if (Controller.IsDirty)
            {
                // The callback comes only from this handler, and the return after starting the
                // write keeps the non-dirty tail from also running.
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeResponse)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("IOmAOutput2Page :: OnNext :Verification value is Null");
                        return;
                    }

                    // With a null response the abort flow is queued.
                    if (writeResponse == null && Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                        return;
                    }

                    // A good write sets DIRTY, clears the hot items and moves on with the Channel
                    // C path appended above still queued.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // Any non-good status reaches this call, error or not, and the parent
                        // window is brought forward only when it returns true.
                        if (Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                        if (Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }

                    return;
                });

                return;
            }

            // With nothing to write, the result is the same as a good write: DIRTY buttons and the
            // callback, with the Channel C path kept.
            Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
            callback.Invoke();

        }

        /// <inheritdoc />
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // IsCustomMethodAbort is set and all pages are cleared, so CancelFlow is queued onto
            // an empty page list.
            this.Wizard.IsCustomMethodAbort = true;
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
