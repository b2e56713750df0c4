/*
 * Handles a wizard step on a boolean item, SetFrequencyOutputScaling, and picks the next flow from
 * its value and a device license check. Enter resets that item to false each time the page is
 * shown. OnNext rejects invalid hot items first. On a subscribable controller it either writes the
 * pending hot items and branches on the item value read back after the write, or, when nothing is
 * dirty, branches on the current value directly. True leads to ChannelEFlow or
 * ChannelENotLicensedFlow depending on the IsChannelELicensed feature; false leads to
 * IOFO2ScalingMethodOptionFlow; a failed write leads to the abort flow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class IODSetFreqOutputPage : MethodPage
    {
        public IODSetFreqOutputPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            // Only the controller is checked here, since the device is not used on entry.
            if (Controller == null)
            {
                _Log.Error("IODSetFreqOutputPage :: OnNexEnter : Verification value is Null");
                return;
            }

            // Setting the item to false on entry means a value chosen on an earlier visit is not
            // carried into this one.
            DataItem setFreqOutputScaling = Controller.GetItem("SetFrequencyOutputScaling");
            if (setFreqOutputScaling != null)
            {
                setFreqOutputScaling.SetValue(false);
                return;
            }
            this._Log.Error("IODSetFreqOutputPage :: Enter : SetFrequencyOutputScaling value is Null");

        }
        /// <summary>
        /// Override of the base onNext
        /// Called when the user clicks on the Next Page.
        /// We write the items that were changed to the device here.
        /// </summary>
        /// <param name="callback">Specifyes the callback to call when we are done.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            //Validations
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("IODSetFreqOutputPage :: OnNext : Verification value is Null");
                return;
            }

            // Check wether Invalid Hot times are present , If items are invalid , Do not enable action
            if (Controller.IsInValidHotItemsExist())
            {
                // The dialog text comes from resource keys. Afterwards the parent window is raised
                // and Next is re-enabled, so the user can correct the entry.
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok,
                                                        System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr parentWindowsHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(parentWindowsHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // The item and its value must both be present; without them no flow is chosen.
            DataItem tempVariable = Controller.GetItem("SetFrequencyOutputScaling");

            if (tempVariable == null || tempVariable.Value == null)
            {
                _Log.Error("IODSetFreqOutputPage :: OnNext : SetFrequencyOutputScaling value is Null");
                return;
            }

            // All flow selection sits inside this check; a controller that is not subscribable
            // takes no branch below.
            if (Controller.IsSubscribable)
            {
                // The selection item is taken off the hot items before IsDirty is read and before
                // the hot items are written.
                Controller.ClearHotItem("SetFrequencyOutputScaling");
                if (Controller.IsDirty)
                {
                    // On completion the value is read again from the controller rather than
                    // reusing tempVariable, so the branch follows the item as it stands after the
                    // write.
                    Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                    {
                        if (this.Controller == null || this.Wizard == null || Controller.Device == null)
                            return;

                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            DataItem tempVariableOption = Controller.GetItem("SetFrequencyOutputScaling");

                            if (tempVariableOption != null && tempVariableOption.Value != null)
                            {
                                // Example: true with IsChannelELicensed enabled gives
                                // ChannelEFlow, true without it gives ChannelENotLicensedFlow, and
                                // false gives IOFO2ScalingMethodOptionFlow. Each branch removes
                                // all pages before adding its path.
                                if (Convert.ToBoolean(tempVariableOption.Value))
                                {
                                    if (Controller.Device.IsFeatureEnabled("IsChannelELicensed") && Wizard != null)
                                    {
                                        this.Wizard.RemoveAllPages();
                                        this.Wizard.AddMethodPath("ChannelEFlow");
                                        Controller.ClearAllHotItems();
                                        callback();
                                    }
                                    else
                                    {
                                        if (Wizard != null)
                                        {
                                            this.Wizard.RemoveAllPages();
                                            this.Wizard.AddMethodPath("ChannelENotLicensedFlow");
                                            Controller.ClearAllHotItems();
                                            callback();
                                        }
                                    }
                                }

                                else
                                {
                                    // The false branch does not clear hot items, unlike the two
                                    // true branches.
                                    if (Wizard != null)
                                    {
                                        this.Wizard.RemoveAllPages();
                                        Wizard.AddMethodPath("IOFO2ScalingMethodOptionFlow");
                                        callback();
                                    }

                                }
                            }

                        }
                        else
                        {
                            // The parent window is raised only for an error status that
                            // HandleErrorWarningMessages accepts; any non-good status still ends
                            // in Process_Abort_Flow.
                            if (writeCompleted != null && Controller != null &&
                                StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(hwnd);
                                }
                            }

                           
                            if (this.Wizard != null)
                            {
                                this.Wizard.RemoveAllPages();
                                this.Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();
                            }
                        }

                    });


                }
                else
                {

                    // Nothing was dirty, so the decision uses the value read before any write,
                    // with the same three outcomes as in the write callback.
                    if (Wizard == null || Controller == null || Controller.Device == null)
                    {
                        return;                                                                      
                    }
                    if (Convert.ToBoolean(tempVariable.Value))
                    {
                        if (Controller.Device.IsFeatureEnabled("IsChannelELicensed"))
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("ChannelEFlow");
                            Controller.ClearAllHotItems();
                            callback();
                        }
                        else
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("ChannelENotLicensedFlow");
                            Controller.ClearAllHotItems();
                            callback();
                        }

                    }

                    else
                    {
                        if (Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("IOFO2ScalingMethodOptionFlow");
                            callback();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Called by base before we get ready to cancel this page.
        /// </summary>
        /// <param name="callback">Specifies the cancel callback to call when we are done.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Cancel sets IsCustomMethodAbort, removes all pages and adds only CancelFlow before
            // calling callback.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
