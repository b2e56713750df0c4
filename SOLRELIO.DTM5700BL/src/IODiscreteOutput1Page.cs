/*
 * Chooses the flow after the Discrete Output 1 step from the DiscreteOutput1Assignment value and
 * the Channel C license, saving pending edits first when there are any. OnNext rejects invalid
 * input and then appends the chosen path. When edits are dirty, that appended path survives a good
 * write and the callback follows the write. When nothing is dirty, the same choice is made again
 * with all pages cleared first. A failed write, or a missing assignment on the non-dirty route,
 * replaces the pages with the abort flow.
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
    using System.Windows;
    
    /// <summary>
    /// This class is used handle IO Options - Discrete Output 1 action
    /// </summary>
    internal class IODiscreteOutput1Page : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the IODiscreteOutput1Page class.
        /// </summary>
        /// <param name = "logger">Logger object.</param>
        public IODiscreteOutput1Page(ILogger logger)
        : base(logger)
        {
            this._Log = logger;
        }

        /// <inheritdoc />
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                _Log.Error("IODiscreteOutput1Page :: OnNext :Verification value is Null");
                return;
            }

            // Invalid hot items keep the page open: a dialog is shown, the window is brought
            // forward and the buttons are set to DIRTY, with no callback.
            if (this.Controller.IsInValidHotItemsExist())
            {
                this.Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (this.Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }

                this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.DIRTY);
                return;
            }

            DataItem discreteAssignment = this.Controller.GetItem("DiscreteOutput1Assignment");

            if (discreteAssignment != null && discreteAssignment.Value != null)
            {
                // For example, a value of 101 queues DiscreteFSFlow, while any other value queues
                // ChannelCFlow when IsChannelCLicensed is enabled and ChannelCNotLicensedFlow
                // otherwise. Convert.ToInt16 throws for a value it cannot convert rather than
                // falling to the other branches.
                if (Convert.ToInt16(discreteAssignment.Value) == 101)
                {
                    this.Wizard.AddMethodPath("DiscreteFSFlow");
                }
                else if (this.Controller.Device.IsFeatureEnabled("IsChannelCLicensed"))
                {
                    this.Wizard.AddMethodPath("ChannelCFlow");
                }
                else
                {
                    this.Wizard.AddMethodPath("ChannelCNotLicensedFlow");
                }
            }
            // The path above is appended to the existing pages. If the assignment item is missing,
            // nothing is queued, yet a good write still invokes the callback.
            if (this.Controller.IsDirty)
            {
                // The return after starting the write keeps the non-dirty routing below from also
                // running; the callback then comes only from this handler.
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    if (this.Controller == null || this.Controller.Device == null)
                    {
                        _Log.Error("IODiscreteOutput1Page :: OnNext :Verification value is Null");
                        return;
                    }


                    // A good write keeps the path appended above and moves on without clearing the
                    // pages.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && this.Controller != null &&
                        this.Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            if (this.Controller.ParentWindow != null)
                            {
                                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                        }

                        // A null or non-good response drops all queued pages, including the path
                        // chosen above, in favour of the abort flow.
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

            // Reached only when nothing is dirty. The same choice is repeated with the pages
            // cleared before each path is added, so this route replaces the queue rather than
            // adding to it.
            if (discreteAssignment != null && discreteAssignment.Value != null)
            {
                if (Convert.ToInt16(discreteAssignment.Value) == 101)
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("DiscreteFSFlow");
                }
                else if (this.Controller.Device.IsFeatureEnabled("IsChannelCLicensed"))
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("ChannelCFlow");
                }
                else
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("ChannelCNotLicensedFlow");
                }
            }
            else
            {
                // Without an assignment value there is no route to pick, so the abort flow is
                // queued.
                this.Wizard.RemoveAllPages();
                this.Wizard.AddMethodPath("Process_Abort_Flow");
            }

            callback.Invoke();
        }

        /// <inheritdoc />
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // IsMethodAborted is cleared and only the current method path is removed, so other
            // queued paths are kept when CancelFlow is added.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
