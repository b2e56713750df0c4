/*
 * Drives a Frequency Output step whose SetFrequencyOutputScaling flag is set to true each time the
 * page is entered. On Next it rejects invalid input, clears the flag from the hot items, writes
 * any remaining pending edits, and then routes on the flag. True leads to ChannelCFlow or
 * ChannelCNotLicensedFlow, depending on the Channel C license, and false leads to
 * FO2ScalingMethodOptionFlow. Each route clears all pages and hot items before invoking the
 * callback, and a failed write routes to the abort flow. All routing sits inside the
 * IsSubscribable check, so a non-subscribable controller gets no route and no callback.
 */
namespace SOLRELIO.DTM5700BL
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class used to handle IO Option - Frequency Output Option
    /// </summary>
    internal class IOSetFreqOutput1Page : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the IOSetFreqOutput1Page class.
        /// </summary>
        /// <param name = "logger">Logger object.</param>
        public IOSetFreqOutput1Page(ILogger logger)
        : base(logger)
        {
            this._Log = logger;
        }

        /// <inheritdoc />
        public override void Enter()
        {
            // base.Enter runs first; the flag is then set to true, so if it is left untouched
            // OnNext routes toward the Channel C flows.
            base.Enter();
            if (this.Controller == null)
            {
                _Log.Error("IOSetFreqOutputPage :: Enter :Verification value is Null");
                return;
            }

            DataItem setFrequencyOutput = this.Controller.GetItem("SetFrequencyOutputScaling");
            if (setFrequencyOutput != null)
            {
                setFrequencyOutput.SetValue(true);
            }
        }

        /// <inheritdoc />
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device no route is queued and the callback is not invoked.
            if (this.Controller == null || this.Controller.Device == null)
            {
                _Log.Error("IOSetFreqOutputPage :: OnNext :Verification value is Null");
                return;
            }

            // Invalid hot items keep the page open with a dialog, a foreground window and DIRTY
            // buttons, and no callback.
            if (this.Controller.IsInValidHotItemsExist())
            {
                this.Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (this.Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }

                this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
                return;
            }

            DataItem setFrequencyOutput = this.Controller.GetItem("SetFrequencyOutputScaling");
            // A missing flag or flag value ends Next with only a log entry; nothing is queued and
            // the callback is not invoked.
            if (setFrequencyOutput == null || setFrequencyOutput.Value == null)
            {
                this._Log.Error("IOSetFreqOutputPage :: Controller : verification is failed.");
                return;
            }

            if (this.Controller.IsSubscribable)
            {
                // The flag's hot entry is cleared before IsDirty is read and before the write of
                // the remaining hot items starts.
                this.Controller.ClearHotItem("SetFrequencyOutputScaling");
                if (this.Controller.IsDirty)
                {
                    // The return after starting the write keeps the non-dirty routing from also
                    // running, so the callback comes only from this handler.
                    this.Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                    {
                        // If the controller or wizard is gone when the write completes, the
                        // handler returns without a callback.
                        if (this.Controller == null || this.Wizard == null)
                        {
                            return;
                        }

                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            _Log.Info("IOSetFreqOutputPage :: OnNext : Write value completed Successful");

                            // The flag is read again after the write rather than reusing the
                            // earlier copy. For example, a true flag with IsChannelCLicensed
                            // enabled queues ChannelCFlow, and with the feature off it queues
                            // ChannelCNotLicensedFlow.
                            DataItem item = this.Controller.GetItem("SetFrequencyOutputScaling");
                            // If the flag has no value at this point, the handler reaches the
                            // final return and the callback is not invoked.
                            if (item != null && item.Value != null)
                            {
                                if (Convert.ToBoolean(item.Value))
                                {
                                    if (this.Controller.Device.IsFeatureEnabled("IsChannelCLicensed"))
                                    {
                                        this.Wizard.RemoveAllPages();
                                        this.Wizard.AddMethodPath("ChannelCFlow");
                                        this.Controller.ClearAllHotItems();
                                        callback.Invoke();
                                        return;
                                    }

                                    this.Wizard.RemoveAllPages();
                                    this.Wizard.AddMethodPath("ChannelCNotLicensedFlow");
                                    this.Controller.ClearAllHotItems();
                                    callback.Invoke();
                                    return;
                                }

                                // A false flag routes to FO2ScalingMethodOptionFlow.
                                if (this.Wizard != null)
                                {
                                    this.Wizard.RemoveAllPages();
                                    this.Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                                    this.Controller.ClearAllHotItems();
                                    callback.Invoke();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (writeCompleted != null && this.Controller != null && StatusCode.IsError(writeCompleted.Status)
                            && this.Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (this.Controller.ParentWindow != null)
                                {
                                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                                }
                            }

                            // A null or non-good response routes to the abort flow. The popup
                            // appears only for an error status that HandleErrorWarningMessages
                            // accepts.
                            if (this.Wizard != null)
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

                // With nothing dirty, the same routing runs at once from the flag read earlier.
                // Convert.ToBoolean throws if the value cannot be converted.
                if (Convert.ToBoolean(setFrequencyOutput.Value))
                {
                    if (this.Controller.Device.IsFeatureEnabled("IsChannelCLicensed"))
                    {
                        if (this.Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("ChannelCFlow");
                            this.Controller.ClearAllHotItems();
                            callback.Invoke();
                            return;
                        }
                    }
                    else
                    {
                        if (this.Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("ChannelCNotLicensedFlow");
                            this.Controller.ClearAllHotItems();
                            callback.Invoke();
                            return;
                        }
                    }
                }
                else if (this.Wizard != null)
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                    this.Controller.ClearAllHotItems();
                    callback.Invoke();
                }
            }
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
