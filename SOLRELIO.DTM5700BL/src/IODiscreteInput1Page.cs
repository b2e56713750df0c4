/*
 * Handles Next and Cancel on a wizard page for a discrete input. Next stops with a warning while
 * invalid hot items exist. Otherwise it first appends ChannelDFlow or ChannelDNotLicensedFlow,
 * depending on the IsChannelDLicensed device feature. It then writes the current hot items at
 * normal priority if there are any. A good write clears the hot items and continues. Any other
 * response replaces the queued pages with Process_Abort_Flow, so the channel path added earlier is
 * removed along with them. Cancel flags a custom abort and queues CancelFlow.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class act as a controller for "I/O.Discrete Input.Last" page.  
    /// Use below API's for customization.
    /// - OnNext and OnCancel which is called when Next and Cancel buttons are clicked respectively.
    /// - Validate Method
    /// - Enter and Exit methods which are called during page load and unload
    ///</summary>
    internal class IODiscreteInput1Page : MethodPage
    {
        #region /* Constructor */

        /// <summary>
        /// Keeps the logger in _Log as well as handing it to the base page, for use inside the
        /// write handler.
        /// </summary>
        public IODiscreteInput1Page(ILogger logger): base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region /* Override Functions */
        /// <summary>
        /// Whether to write depends on GetHotItems returning a non-empty collection, not on IsDirty
        /// as in the other pages here.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Controller, Device and Wizard are all used below, so a missing one ends Next after
            // logging, with no callback.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("IODiscreteInput1Page :: OnNext :Verification value is Null");
                return;
            }

            // Invalid hot items stop Next before any path is queued. The user gets the input-mask
            // warning, and the parent window is brought forward.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                // Removes only the Next flag from the full button set, leaving Previous and Cancel
                // available.
                Wizard.SetButtonState(MethodPageButtonState.All & ~MethodPageButtonState.Next);
                return;
            }

            // The channel path is appended before the write starts and without RemoveAllPages, so
            // it joins whatever is already queued. The success branch relies on it being there.
            if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
                Wizard.AddMethodPath("ChannelDFlow");
            else
                Wizard.AddMethodPath("ChannelDNotLicensedFlow");
                
            // A null or empty collection means there is nothing to send. The write is skipped and
            // the wizard continues on the channel path.
            ItemValueCollection hotItems = Controller.GetHotItems();
            if (hotItems != null && hotItems.Count > 0)
            {
                // Passes an explicit OperationContext at Normal priority and the collected items
                // to WriteAsync. The handler runs when the response arrives, so callback is
                // invoked from there.
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = OperationPriority.Normal }
                                          , hotItems
                                          , (writeResponse) =>
                                          {
                                              // Checked again because the handler runs later. A
                                              // missing Controller or Device ends it without
                                              // invoking callback.
                                              if (Controller == null || Controller.Device == null)
                                              {
                                                  _Log.Error("IODiscreteInput1Page :: OnNext :Verification value is Null");
                           return;
                       }
                                              // A null response is not good, so it takes the
                                              // abort branch below.
                                              if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                                              {
                                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                                // Clearing only after a good status keeps the edits when the write
                                // fails.
                                Controller.ClearAllHotItems();
                                callback();
                            }
                                              else
                                              {
                                                  // HandleErrorWarningMessages is reached only for a
                                                  // non-null error response. The parent window is
                                                  // raised only if it returns true.
                                                  if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                                                  {
                                        if (Controller.ParentWindow != null)
                                        {
                                            var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                            DTMPopupWindow.SetForegroundWindow(handle);
                                        }
                                    }
                                                  // Whatever the status detail, a response that is not
                                                  // good ends in Process_Abort_Flow.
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
                // With nothing written, the buttons are enabled and the wizard continues on the
                // channel path added above.
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Previous | MethodPageButtonState.Cancel);
                callback();
            }
        }

        /// <summary>
        /// Runs the base cancel, marks a custom abort, then replaces all queued pages with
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

        #endregion
    } //End of Class
} //End of NameSpace
