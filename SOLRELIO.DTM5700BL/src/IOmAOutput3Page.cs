/*
 * Handles Next and Cancel on a wizard page for the third mA output. Next blocks on invalid hot
 * items, then reads TertiaryMAOSource as a short. It drops a pending TertiaryMAOCutoff edit unless
 * the source is one of a fixed set of values. If the controller is still dirty, the hot items are
 * written. A good response continues to ChannelDFlow or ChannelDNotLicensedFlow, depending on the
 * IsChannelDLicensed feature, and any other response goes to Process_Abort_Flow. A clean
 * controller takes the same channel routing without writing. Cancel flags a custom abort and
 * queues CancelFlow.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class act as a controller for "IO.mA Output3.Channel C" page.
    /// Use below API's for customization
    /// - OnNext and OnCancel which is called when Next and Cancel buttons are clicked respectively.
    /// - Validate Method
    /// - Enter and Exit methods which are called during page load and unload
    ///</summary>
    internal class IOmAOutput3Page : MethodPage
    {
        #region /* Constructor */
        
        /// <summary>
        /// Stores the logger in _Log as well as passing it to the base page, for logging from the
        /// write handler.
        /// </summary>
        public IOmAOutput3Page(ILogger logger): base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region /* Override Functions */
        
        /// <summary>
        /// Guards that fail return without invoking callback. Routing happens either after the
        /// write response or directly when nothing is dirty.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Controller, Device and Wizard are all required below, so a missing one logs an error
            // and stops Next.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("IOmAOutput3Page :: OnNext : Verification value is Null");
                return;
            }

            // Invalid hot items stop Next with the input-mask warning. The parent window is
            // brought back to the front.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                // Disables only Next, keeping every other button state on.
                Wizard.SetButtonState(MethodPageButtonState.All & ~MethodPageButtonState.Next);
                return;
            }

            // -1 is the value used when the item is missing, is not an EnumDataItem, or has a null
            // Value. -1 is not in the kept set below, so a pending cutoff edit is then dropped.
            short tertiaryMAOSourceValue = -1;
            // The as cast yields null for an item of another type instead of throwing, which
            // leaves the -1 fallback in place.
            EnumDataItem tertiaryMAOSourceItem = Controller.GetItem("TertiaryMAOSource") as EnumDataItem;
            if (tertiaryMAOSourceItem != null && tertiaryMAOSourceItem.Value != null)
            {
                // Parses the text of Value, so "16" gives 16. If parsing fails, TryParse sets the
                // variable to 0, which is in the kept set.
                short.TryParse(tertiaryMAOSourceItem.Value.ToString(), out tertiaryMAOSourceValue);
            }

            ItemValueCollection collection = Controller.GetHotItems();
            // The cutoff rule applies only when a TertiaryMAOCutoff edit is pending among the hot
            // items.
            if (collection != null && collection.Contains("TertiaryMAOCutoff"))
            {
                // The cutoff edit is kept only for source values 0, 5, 16, 23, 26, 29, 62 and 91.
                // For example, source 7 or -1 clears it, while source 16 keeps it.
                if (
                     (tertiaryMAOSourceValue != 0 &&
                     tertiaryMAOSourceValue != 5 &&
                     tertiaryMAOSourceValue != 16 &&
                     tertiaryMAOSourceValue != 23 &&
                     tertiaryMAOSourceValue != 26 &&
                     tertiaryMAOSourceValue != 29 &&
                     tertiaryMAOSourceValue != 62 &&
                     tertiaryMAOSourceValue != 91)
                   )
                {
                    Controller.ClearHotItem("TertiaryMAOCutoff");
                }
            }
           
           // The cutoff filter runs before this test, so the write below uses the reduced set of
           // hot items.
           if (Controller.IsDirty)
            {
                // The write completes later at above-normal priority, so routing and callback
                // happen inside the handler.
                Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.AboveNormal
                                                    , (writeResponse) =>
                                                    {
                        // Checked again because the handler runs after OnNext has returned. A
                        // missing Controller or Device ends it with no callback.
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("IOmAOutput3Page :: OnNext : Verification value is Null");
                            return;
                        }
                        // A null response is not good, so it takes the abort flow below.
                        if (writeResponse != null && Controller != null && StatusCode.IsGood(writeResponse.Status))
                        {
                            Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                            // Hot items are cleared only after a good status, before the next path
                            // is chosen.
                            Controller.ClearAllHotItems();
                            if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
                            {
                                // Queued pages are removed before the channel path is added, so
                                // only that path follows.
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("ChannelDFlow");
                            }
                            else
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("ChannelDNotLicensedFlow");

                            }
                            // Returning here keeps a good response from falling through into the
                            // abort flow below.
                            callback();
                            return;
                        } else if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                        // Any response that is not good, whether or not messages were shown, ends
                        // in Process_Abort_Flow.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                );
            }
            else
            {
                // Nothing is dirty, so the same licence-based channel routing runs without a
                // device write and without clearing hot items.
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("ChannelDFlow");
                }
                else
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("ChannelDNotLicensedFlow");

                }
                callback();
            }
        }

        /// <summary>
        /// Calls the base cancel, flags a custom abort, then replaces all queued pages with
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
    } //End of Class

    #endregion

}
