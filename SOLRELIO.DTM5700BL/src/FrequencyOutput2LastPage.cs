/*
 * Ends the Frequency Output 2 step by saving any pending edits and sending the wizard back into
 * Frequency2Flow. OnNext stops on invalid input and writes the hot items when the controller is
 * dirty. Only after a good write, or when nothing is dirty, does it replace all pages with
 * Frequency2Flow. A null or non-good write response replaces them with the abort flow instead, and
 * OnCancel marks a custom abort and replaces all pages with the cancel flow.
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
    /// This class handles IO Options - Frequency Output 2 LastPage Action
    /// </summary>
    internal class FrequencyOutput2LastPage : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the FrequencyOutput2LastPage class.
        /// </summary>
        /// <param name = "logger">Logger object.</param>
        public FrequencyOutput2LastPage(ILogger logger)
        : base(logger)
        {
            this._Log = logger;
        }

        /// <inheritdoc />
        public override void OnNext(LoadNextCallback callback)
        {
            // Wizard is required here too, since every route below uses it; if any of the three is
            // missing, the callback is not invoked.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("IOmAOutput2Page :: OnNext :Verification value is Null");
                return;
            }

            // Invalid hot items keep the user on this page: a dialog is shown, the parent window
            // is brought forward and the buttons are set to DIRTY, with no callback.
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

            if (Controller.IsDirty)
            {
                // The callback comes only from this handler once the write finishes, and the
                // return after starting the write keeps the non-dirty route from also running.
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeResponse)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("IOmAOutput2Page :: OnNext :Verification value is Null");
                        return;
                    }

                    // A null response queues the abort flow.
                    if (writeResponse == null && Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                        return;
                    }

                    // The pages are cleared before Frequency2Flow is added, so that flow starts
                    // over rather than following anything queued earlier.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        Controller.ClearAllHotItems();
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();  
                            this.Wizard.AddMethodPath("Frequency2Flow");
                            Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
                            callback.Invoke();
                        }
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

            // With nothing dirty there is nothing to write, so the same Frequency2Flow route is
            // taken at once.
            if (Wizard != null)
            {
                Wizard.RemoveAllPages();
                this.Wizard.AddMethodPath("Frequency2Flow");
                Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
                callback.Invoke();
            }

        }

        /// <inheritdoc />
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // IsCustomMethodAbort is set and all pages are cleared before CancelFlow is queued, so
            // nothing from the current flow stays ahead of it.
            this.Wizard.IsCustomMethodAbort = true;
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
