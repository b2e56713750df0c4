/*
 * Routes the wizard after the Output Channel B type step and writes the chosen type to the device.
 * OnNext reads the OutputChannelBTypeAssignment item and appends the method path that matches its
 * user value. It then starts a write of that item and, when the controller is dirty, a second
 * write of all hot items. Both completion handlers share one flag, so the Next callback is invoked
 * at most once from them. A missing item, or a failed write, replaces the queued pages with the
 * abort flow, and OnCancel swaps the current path for the cancel flow.
 */
namespace SOLRELIO.DTM5700BL
{
    using System;
    using System.Threading;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class used to handle Variables Assignments - Output Channel B - Type Assignment event
    /// </summary>
    internal class ChannelB1Option : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChannelB1Option class.
        /// </summary>
        /// <param name = "logger">Logger object.</param>
        public ChannelB1Option(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        /// <inheritdoc />
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device nothing is queued and the Next callback is not
            // invoked.
            if (this.Controller == null || this.Controller.Device == null)
            {
                _Log.Error("ChannelB1Option :: OnNext : Verification value is Null");
                return;
            }

            DataItem channelBTypeAssignment = this.Controller.GetItem("OutputChannelBTypeAssignment");
            // The item's Value and UserValue are both required, because Value is what gets written
            // and UserValue picks the path.
            if (channelBTypeAssignment == null || channelBTypeAssignment.Value == null || channelBTypeAssignment.UserValue == null)
            {
                this._Log.Error("ChannelB1Option :: OnNext : OutputChannelBTypeAssignment value is Null");
                if (this.Wizard != null)
                {
                    // Leave runs before the pages are cleared; the abort flow is then queued and
                    // the callback moves the wizard into it.
                    this.Leave();
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }

                return;
            }

            // The path is picked by the string form of the user value. For example, a user value
            // of 10 queues Frequency2ModeFlow when IsChannelCFrequencyOutput is enabled and
            // Frequency2Flow otherwise. A value other than 3, 4, 10 or 6 queues no path here, and
            // every path is appended without clearing the pages.
            if (channelBTypeAssignment.UserValue.ToString() == "3")
            {
                this.Wizard.AddMethodPath("mA2Flow");
            }
            else if (channelBTypeAssignment.UserValue.ToString() == "4")
            {
                this.Wizard.AddMethodPath("Discrete1Flow");
            }
            else if (channelBTypeAssignment.UserValue.ToString() == "10")
            {
                if (Controller.Device.IsFeatureEnabled("IsChannelCFrequencyOutput"))
                {
                    this.Wizard.AddMethodPath("Frequency2ModeFlow");
                }
                else
                {
                    this.Wizard.AddMethodPath("Frequency2Flow");
                }
            }
            else if (channelBTypeAssignment.UserValue.ToString() == "6")
            {
                this.Wizard.AddMethodPath("ChannelCFlow");
            }

            // The item's Value, not its UserValue, is what goes to the device.
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue(channelBTypeAssignment.Name, channelBTypeAssignment.Value));
            // Shared by both completion handlers. Interlocked.Exchange sets it to 1 and returns
            // the old value, so only the first handler to reach that call sees 0 and goes on; any
            // later one sees 1 and returns.
            int nextCompleted = 0;
            this.Controller.AsyncIO.WriteAsync(new OperationContext(), items, delegate(WriteResponse writeCompleted)
            {
                // This check comes before the flag is claimed, so a handler that returns here
                // leaves the other one free to invoke the callback.
                if (this.Controller == null || Controller.Device == null)
                {
                    _Log.Error("ChannelB1Option :: OnNext : ResultCollection value is Null");
                    return;
                }

                if (Interlocked.Exchange(ref nextCompleted, 1) == 1)
                {
                    return;
                }

                if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    // On success the hot items are cleared, and the path appended above stays
                    // queued for the callback below.
                    this.Controller.ClearAllHotItems();
                }
                else
                {
                    if (writeCompleted != null && this.Controller != null && StatusCode.IsError(writeCompleted.Status) &&
                    this.Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (this.Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                    }

                    // A null response or any non-good status discards the queued path for the
                    // abort flow. The popup is raised only when the status is an error and
                    // HandleErrorWarningMessages returns true.
                    if (this.Wizard != null)
                    {
                        this.Leave();
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }

                callback.Invoke();
                return;
            });

            // This second write is started while the first is still running; only whichever
            // handler finishes the Next first invokes the callback.
            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                {
                    // A good hot-item write clears the hot items and returns before touching the
                    // flag, so it never invokes the callback; only a failed hot-item write can
                    // claim the flag.
                    if (writeCompleted != null && this.Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Controller.ClearAllHotItems();
                        return;
                    }
                    else if (writeCompleted != null && this.Controller != null && StatusCode.IsError(writeCompleted.Status) &&
                    this.Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (this.Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                    }

                    if (Interlocked.Exchange(ref nextCompleted, 1) == 1)
                    {
                        return;
                    }

                    // Unlike the first handler, this abort route does not call Leave before
                    // clearing the pages.
                    if (this.Wizard != null)
                    {
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                    }

                    callback.Invoke();
                    return;
                });
            }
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
