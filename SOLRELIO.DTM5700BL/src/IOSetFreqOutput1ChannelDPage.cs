/*
 * Drives a wizard page where the user decides whether to set frequency output scaling. Enter sets
 * the SetFrequencyOutputScaling item to true each time the page loads. On Next, once no hot item
 * is invalid, SetFrequencyOutputScaling is removed from the hot items and any remaining dirty hot
 * items are written. The item's value then routes the wizard. True goes to ChannelEFlow or
 * ChannelENotLicensedFlow, depending on the IsChannelELicensed feature. False goes to
 * FO2ScalingMethodOptionFlow. When the controller is not subscribable, Next returns without
 * invoking callback. Cancel flags a custom abort and queues CancelFlow.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class act as a controller for "IO.Set Frequency Output1.Channel D/E" page.
    /// Use below API's for customization.
    /// - OnNext and OnCancel which is called when Next and Cancel buttons are clicked respectively.
    /// - Validate Method
    /// - Enter and Exit methods which are called during page load and unload
    ///</summary>
    internal class IOSetFreqOutput1ChannelDPage : MethodPage
    {
        #region /* Constructor */

        /// <summary>
        /// Keeps the logger in _Log besides handing it to the base page, so Enter and OnNext can
        /// log.
        /// </summary>
        public IOSetFreqOutput1ChannelDPage(ILogger logger): base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region /* Override Functions */

        /// <summary>
        /// Runs the base Enter first, then sets the scaling choice to true on every entry, which
        /// overwrites any value it held before.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // A null Controller is only logged, so Enter still completes.
            if (Controller == null)
            {
                _Log.Error("IOSetFreqOutputPage :: Enter :Verification value is Null");
            }
            else
            {
                // A missing item is skipped silently and the value is left unset.
                var item = Controller.GetItem("SetFrequencyOutputScaling");
                if (item != null)
                {
                    item.SetValue(true);
                }
            }
        }

        /// <summary>
        /// Failed guards return without invoking callback. Every successful route calls
        /// RemoveAllPages, adds one path, clears hot items and then invokes callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOSetFreqOutputPage :: OnNext :Verification value is Null");
                return;
            }
            // Invalid hot items stop Next before any write, with the input-mask warning and the
            // parent window raised.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                return;
            }

            // Value is converted to bool below, so both the item and its Value must be present.
            // Otherwise Next logs and ends with no callback.
            DataItem item = Controller.GetItem("SetFrequencyOutputScaling");
            if (item == null || item.Value == null)
            {
                _Log.Error("IOSetFreqOutputPage :: Controller : verification is failed.");
                return;
            }

            // Routing happens only for a subscribable controller. With any other controller this
            // method ends here.
            if (Controller.IsSubscribable)
            {
                // The scaling choice is taken out of the hot items before IsDirty is tested, so it
                // is left out of the write below while its value still drives routing.
                Controller.ClearHotItem("SetFrequencyOutputScaling");
                if (Controller.IsDirty)
                {
                    // Writes the remaining hot items at Normal priority. The handler below does
                    // the routing once the response arrives.
                    Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal
                                                        , (writeCompleted) =>
                                                        {
                            // A missing Controller, Wizard or Device ends the handler without
                            // logging and without invoking callback.
                            if (Controller == null || Wizard == null || Controller.Device == null)
                                                            {
                                return;
                            }

                            if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                            {
                            _Log.Info("IOSetFreqOutputPage :: OnNext : Write value completed Successful");
                                                                // The item is read again inside the handler because
                                                                // the response arrives later. A null item or Value
                                                                // ends the handler with no callback.
                                                                var freqOutScale = Controller.GetItem("SetFrequencyOutputScaling");
                                                                if(freqOutScale != null && freqOutScale.Value != null)
                                                                {
                                                                    // Convert.ToBoolean maps true, "True" or a nonzero
                                                                    // number to the Channel E branch. False, "False" or
                                                                    // 0 go to FO2ScalingMethodOptionFlow.
                                                                    if(System.Convert.ToBoolean(freqOutScale.Value))
                                                                    {
                                                                        if (Controller.Device.IsFeatureEnabled("IsChannelELicensed"))
                                                                        {
                                // Each route clears the queued pages first, so exactly one new
                                // path is queued.
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("ChannelEFlow");
                                // Hot items are cleared only on a good write, once the route is
                                // queued.
                                Controller.ClearAllHotItems();
                                callback();
                                                                            return;
                                }
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("ChannelENotLicensedFlow");
                                Controller.ClearAllHotItems();
                                callback();
                                                                            return;
                            }
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                                Controller.ClearAllHotItems();
                                callback();
                                return;
                            }
                        }
                            }
                            else
                            {
                                // Error responses are passed to HandleErrorWarningMessages. The
                                // parent window is raised only when that returns true.
                                if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                                {
                                    if (Controller.ParentWindow != null)
                                    {
                                        var parenthandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTMPopupWindow.SetForegroundWindow(parenthandle);
                                    }
                                }
                                // Any response that is not good, including null, replaces the
                                // queued pages with Process_Abort_Flow.
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                    callback();
                                }
                            }
                        }
                    );
                }
                else
                {
                    // Nothing is dirty, so routing uses the value read before the write branch,
                    // without touching the device.
                    if (Wizard == null || Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    // Same boolean mapping as in the write handler, for example true leads to a
                    // Channel E flow.
                    if (System.Convert.ToBoolean(item.Value))
                    {
                        if (Controller.Device.IsFeatureEnabled("IsChannelELicensed"))
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("ChannelEFlow");
                            Controller.ClearAllHotItems();
                            callback();
                            return;
                        }
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("ChannelENotLicensedFlow");
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    // A false choice continues to FO2ScalingMethodOptionFlow, as in the write
                    // handler.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                        Controller.ClearAllHotItems();
                        callback();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base cancel, marks the abort as custom and replaces the queued pages with
        /// CancelFlow before invoking callback.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }

    #endregion
}
