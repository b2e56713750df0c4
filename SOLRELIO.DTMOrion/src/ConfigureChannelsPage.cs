/*
 * The page binds both output channel type assignments from a device read, routes the wizard by the
 * user's channel B choice, and writes pending changes before moving on. Enter starts one
 * asynchronous read, fills the two select controls from it and only then enables Next. OnNext
 * picks the remaining path first, then writes the hot items; a good write clears them and
 * continues, while a failed one shows the device's errors and switches to the abort flow. Cancel
 * replaces the remaining pages with the cancel flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTMOrion
{
    internal class ConfigureChannelsPage : MethodPage
    {

        public ConfigureChannelsPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Next stays disabled until both channel assignments have been read and bound.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            // The button state is set before any early return, so a missing controller or device
            // also leaves Next disabled.
            Wizard.SetButtonState(MethodPageButtonState.VisibleDisabled);

            if (Controller == null || Controller.Device == null)
                return;
            // The callback writes through these controls without checking them, so the widget is
            // expected to define both items as select controls.
            SelectControl channelAType = Controller.GetControl("OutputChannelATypeAssignment") as SelectControl;
            SelectControl channelBType = Controller.GetControl("OutputChannelBTypeAssignment") as SelectControl;

            ItemCollection items = new ItemCollection();
            items.Add(new Item("OutputChannelATypeAssignment"));
            items.Add(new Item("OutputChannelBTypeAssignment"));

            // Both items go in one read, so they are bound together or not at all.
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, items, delegate (ReadResponse readResponse)
            {
                // The callback runs after the read finishes, when the page or device may already
                // be gone, so the state is checked again.
                if (Controller == null || Controller.Device == null || readResponse == null
                    || readResponse.ResultCollection == null)
                    return;

                // If either item is missing or null the page keeps Next disabled, so the user can
                // only cancel.
                if (!readResponse.ResultCollection.Contains("OutputChannelBTypeAssignment") || !readResponse.ResultCollection.Contains("OutputChannelATypeAssignment"))
                    return;

                if (readResponse.ResultCollection["OutputChannelATypeAssignment"].Value == null || readResponse.ResultCollection["OutputChannelBTypeAssignment"].Value == null)
                    return;

                // set values for both selectCtrl
                channelAType.DataItem.SetValue(readResponse.ResultCollection["OutputChannelATypeAssignment"].Value);
                channelBType.DataItem.SetValue(readResponse.ResultCollection["OutputChannelBTypeAssignment"].Value);

                // Next is enabled only after both values are set, so the page never advances with
                // just one channel bound.
                Wizard.SetButtonState(MethodPageButtonState.VisibleEnabled);

            });
        }

        /// <summary>
        /// The routing is based on the value for channel B: 3, 4 and 8 each replace the remaining
        /// pages with their own flow; any other value keeps the current path.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Without a controller or device the callback is never invoked, so the wizard does not
            // advance.
            if (Controller == null || Controller.Device == null)
                return;

            // SingleOrDefault throws if more than one bindable item has this name.
            DataItem item = (((Controller as WidgetController).BindableItemCollection).Where(d => d.Name == "OutputChannelBTypeAssignment")
                                                                                      .SingleOrDefault()) as DataItem;
            // The value is compared as text, so a numeric 3 and the string "3" both match the
            // first case.
            if (item != null && item.UserValue != null)
            {
                switch (item.UserValue.ToString())
                {
                    case "3":
                        {
                            // Clearing the pages first makes the chosen flow replace the remaining
                            // path instead of being added to it.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("ma2Flow");

                            break;
                        }
                    case "4":
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("DOFlow");

                            break;
                        }
                    case "8":
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("TimePeriodFlow");

                            break;
                        }
                }
            }
            // The routing is chosen before the write, so a failed write replaces it with the abort
            // flow.
            ItemValueCollection hotitems = Controller.GetHotItems();
            // With no pending items the wizard advances at once on whatever path was chosen above.
            if (hotitems.Count > 0)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        if (Controller == null || Controller.Device == null)
                            return;

                        // Hot items are cleared only after a good write, so a failed write keeps
                        // them.
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // Error messages are handled only for a non-null response, and the window
                        // is brought forward only when that call returns true.
                        bool errorMsg = writeCompleted != null && Controller.HandleErrorWarningMessages(writeCompleted);
                        if (errorMsg && Controller.ParentWindow != null)
                        {
                            System.IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hWnd);
                        }

                        // Without a wizard the callback is not invoked after a failed write.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }
                });
            }
            else
            {
                callback.Invoke();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Any routing chosen earlier is discarded, so cancel always continues into the cancel
            // flow.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
