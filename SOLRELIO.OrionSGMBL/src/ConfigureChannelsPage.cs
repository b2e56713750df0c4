/*
 * Wizard page that shows and stores the type assignments of output channels A and B. Enter reads
 * both assignments from the device at high priority and copies them into the two select controls
 * before enabling Next. OnNext branches the wizard on the type chosen for channel B. It then
 * writes any edited hot items and invokes the callback once that write succeeds or fails. When
 * nothing was edited, it invokes the callback at once.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    internal class ConfigureChannelsPage : MethodPage
    {
        public ConfigureChannelsPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Back);

            if (Controller == null || Controller.Device == null)
                return;

            // Looked up before the read so the completion can fill them; the `as` cast gives null
            // when a control is absent or is not a SelectControl.
            var channelAType = Controller.GetControl("OutputChannelATypeAssignment") as SelectControl;
            var channelBType = Controller.GetControl("OutputChannelBTypeAssignment") as SelectControl;

            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item("OutputChannelATypeAssignment"));
            itemCollection.Add(new Item("OutputChannelBTypeAssignment"));

            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.High }, itemCollection, (readResponse) =>
            {
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                    return;

                // Both this check and the null-value check below return without enabling Next, so
                // the page cannot advance on a partial read.
                if (!readResponse.ResultCollection.Contains("OutputChannelBTypeAssignment") || !readResponse.ResultCollection.Contains("OutputChannelATypeAssignment"))
                    return;

                if (readResponse.ResultCollection["OutputChannelATypeAssignment"].Value == null || readResponse.ResultCollection["OutputChannelBTypeAssignment"].Value == null)
                    return;

                // With no controls there is nothing to fill, but Next is still enabled.
                if (channelAType == null || channelBType == null)
                {
                    Wizard.SetButtonState(MethodPageButtonState.Next);
                    return;
                }

                // Setting the data items shows the values read from the device as the current
                // selection.
                channelAType.DataItem.SetValue(readResponse.ResultCollection["OutputChannelATypeAssignment"].Value);
                channelBType.DataItem.SetValue(readResponse.ResultCollection["OutputChannelBTypeAssignment"].Value);
                Wizard.SetButtonState(MethodPageButtonState.Next);
            });
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            // Finds the bound item for channel B by name. SingleOrDefault gives null when no item
            // has that name and throws when two do.
            DataItem selectMAOItem = (((Controller as WidgetController).BindableItemCollection.Where(d => d.Name == "OutputChannelBTypeAssignment")).SingleOrDefault() as DataItem);

            if (selectMAOItem != null && selectMAOItem.UserValue != null)
            {
                // Example: a UserValue of 4 becomes "4" and replaces every queued page with
                // DOFlow. Values other than 3, 4 and 8 leave the queued pages unchanged.
                switch (selectMAOItem.UserValue.ToString())
                {
                    case "3":
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("ma2Flow");
                        break;

                    case "4":
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("DOFlow");
                        break;

                    case "8":
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("TimePeriodFlow");
                        break;
                }
            }

            // The channel path chosen above is already queued when this write runs, so a write
            // error replaces it with Process_Abort_Flow.
            if (Controller.GetHotItems().Count > 0)
            {
                Controller.AsyncIO.WriteHotItemsAsync(ExecutionMode.Edge, (writeCompleted) =>
                    {
                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            if (Controller == null || Controller.Device == null)
                                return;

                            Controller.ClearAllHotItems();
                            callback();
                        }
                        else if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            if (Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                                }
                            }

                            // The callback sits inside this check, so it runs after an error only
                            // when Wizard is set.
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();
                            }
                        }
                    });
            }
            else
            {
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
