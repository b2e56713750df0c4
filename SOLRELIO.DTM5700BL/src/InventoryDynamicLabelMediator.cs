/*
 * Reads seven device parameters, Totalizer8InvDevicelabel through Totalizer14InvDevicelabel, and
 * shows each trimmed value as the label of a text control, ConfigInventry1 through
 * ConfigInventry7, covering in one mediator the range split between the 1-to-4 and 5-to-7
 * mediators. InitializeSubscription and AfterSubscribe run the same sequence: check the widget and
 * its device, send one asynchronous read of all seven names, and in the read callback call
 * SetDynamicLabel for each value that is not null. SetDynamicLabel looks the control up by name
 * and sets its label only if it is a TextControl, logging an error otherwise.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Parameter N maps to control ConfigInventry(N - 7); for example Totalizer11 feeds
    /// ConfigInventry4 and Totalizer14 feeds ConfigInventry7.
    /// </summary>
    class InventoryDynamicLabelMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Keeps the logger in _Log as well as passing it to the base; every error and debug
        /// message in the class goes through it.
        /// </summary>
        public InventoryDynamicLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
               : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// The base handler runs first; the method then only starts the read and returns, so labels
        /// change later, when the callback runs.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and device there is no AsyncIO or session to read with; the method
            // logs and leaves every label unchanged.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("InventoryDynamicLabelMediator :: AfterSubscribe : verification value is NULL");
                return;
            }

            // The seven names added here reappear in the Contains checks and the loop array of
            // both callbacks; adding or removing a label means editing all of those lists in both
            // methods.
            SOLRELIO.Data.ItemCollection itemCollection_Read = new SOLRELIO.Data.ItemCollection();

            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer8InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer9InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer10InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer11InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer12InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer13InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer14InvDevicelabel"));

            // The read is sent with priority 0 under the widget's current session ID; the lambda
            // is the completion callback and gets all seven results in one response.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID },
                itemCollection_Read,
                (readResponse) =>
                {
                    // The callback runs after AfterSubscribe has returned, so the widget and
                    // device are checked again rather than trusting the earlier check.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("InventoryDynamicLabelMediator :: AfterSubscribe : verification value is NULL");
                        return;
                    }

                    // All-or-nothing: a null response or result set, a status that
                    // StatusCode.IsGood rejects, or any one of the seven names missing means none
                    // of the seven labels is updated, even those whose values did arrive.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection.Contains("Totalizer8InvDevicelabel") 
                        && readResponse.ResultCollection.Contains("Totalizer9InvDevicelabel") 
                        && readResponse.ResultCollection.Contains("Totalizer10InvDevicelabel") 
                        && readResponse.ResultCollection.Contains("Totalizer11InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer12InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer13InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer14InvDevicelabel"))
                    {
                        // Fixed order 8 to 14, so ConfigInventry1 to 7 are set in that order; each
                        // SetDynamicLabel call is separate, so a missing or wrongly typed control
                        // only affects its own label.
                        foreach (var resultItem in new string[] { "Totalizer8InvDevicelabel", "Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel",
                                                                  "Totalizer11InvDevicelabel", "Totalizer12InvDevicelabel", "Totalizer13InvDevicelabel", "Totalizer14InvDevicelabel"})
                        {
                            // A present name with a null value is skipped on its own: if only
                            // Totalizer10 is null, ConfigInventry3 keeps its old label and the
                            // other six are still set.
                            if (readResponse.ResultCollection[resultItem].Value == null)
                            {
                                continue;
                            }
                            // The switch maps each name to its control; a name with no case would
                            // pass through without effect.
                            switch (resultItem)
                            {
                                case "Totalizer8InvDevicelabel":
                                    {
                                        // ToString then Trim, so a device value of "  Bin 1  "
                                        // becomes the label "Bin 1".
                                        var resultItem_totalizer8 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer8, "ConfigInventry1");
                                    }
                                    break;

                                case "Totalizer9InvDevicelabel":
                                    {
                                        var resultItem_totalizer9 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer9, "ConfigInventry2");
                                    }
                                    break;

                                case "Totalizer10InvDevicelabel":
                                    {
                                        var resultItem_totalizer10 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer10, "ConfigInventry3");
                                    }
                                    break;

                                case "Totalizer11InvDevicelabel":
                                    {
                                        var resultItem_totalizer11 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer11, "ConfigInventry4");
                                    }
                                    break;

                                // Totalizer12 continues the sequence with ConfigInventry5, since
                                // 12 - 7 = 5.
                                case "Totalizer12InvDevicelabel":
                                    {
                                        var resultItem_totalizer12 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer12, "ConfigInventry5");
                                    }
                                    break;

                                case "Totalizer13InvDevicelabel":
                                    {
                                        var resultItem_totalizer13 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer13, "ConfigInventry6");
                                    }
                                    break;

                                case "Totalizer14InvDevicelabel":
                                    {
                                        var resultItem_totalizer14 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer14, "ConfigInventry7");
                                    }
                                    break;
                            }
                        }

                        // Returning here keeps the failure message below from following a
                        // successful pass, even one where some values were null.
                        return;
                    }
                    // Reached only when the all-or-nothing check above fails; it is logged at
                    // debug level, while a missing widget or device is logged as an error.
                    _Log.Debug("InventoryDynamicLabelMediator :: AfterSubscribe : Failed to get verification value");
                });
        }

        /// <summary>
        /// Same read and mapping as AfterSubscribe, started after the base initialization; the two
        /// methods differ only in log text, so a change to names or controls must be made in both.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("InventoryDynamicLabelMediator :: InitializeSubscription : verification value is NULL");
                return;
            }

            SOLRELIO.Data.ItemCollection itemCollection_Read = new SOLRELIO.Data.ItemCollection();

            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer8InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer9InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer10InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer11InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer12InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer13InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer14InvDevicelabel"));

            // Same priority and session as the read in AfterSubscribe.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID },
                itemCollection_Read,
                (readResponse) =>
                {
                    // Re-checked because this callback also runs after its method has returned.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("InventoryDynamicLabelMediator :: InitializeSubscription : verification value is NULL");
                        return;
                    }

                    // Same all-or-nothing test over all seven names.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection.Contains("Totalizer8InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer9InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer10InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer11InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer12InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer13InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer14InvDevicelabel"))
                    {
                        foreach (var resultItem in new string[] { "Totalizer8InvDevicelabel", "Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel",
                                                                  "Totalizer11InvDevicelabel", "Totalizer12InvDevicelabel", "Totalizer13InvDevicelabel", "Totalizer14InvDevicelabel"})
                        {
                            // Null values are skipped one by one, leaving that control's label as
                            // it was.
                            if (readResponse.ResultCollection[resultItem].Value == null)
                            {
                                continue;
                            }
                            switch (resultItem)
                            {
                                case "Totalizer8InvDevicelabel":
                                    {
                                        var resultItem_totalizer8 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer8, "ConfigInventry1");
                                    }
                                    break;

                                case "Totalizer9InvDevicelabel":
                                    {
                                        var resultItem_totalizer9 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer9, "ConfigInventry2");
                                    }
                                    break;

                                case "Totalizer10InvDevicelabel":
                                    {
                                        var resultItem_totalizer10 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer10, "ConfigInventry3");
                                    }
                                    break;

                                case "Totalizer11InvDevicelabel":
                                    {
                                        var resultItem_totalizer11 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer11, "ConfigInventry4");
                                    }
                                    break;

                                case "Totalizer12InvDevicelabel":
                                    {
                                        var resultItem_totalizer12 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer12, "ConfigInventry5");
                                    }
                                    break;

                                case "Totalizer13InvDevicelabel":
                                    {
                                        var resultItem_totalizer13 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer13, "ConfigInventry6");
                                    }
                                    break;

                                case "Totalizer14InvDevicelabel":
                                    {
                                        var resultItem_totalizer14 =
                                            readResponse.ResultCollection[resultItem].Value.ToString().Trim();
                                        SetDynamicLabel(resultItem_totalizer14, "ConfigInventry7");
                                    }
                                    break;
                            }
                        }

                        return;
                    }
                    _Log.Debug("InventoryDynamicLabelMediator :: InitializeSubscription : Failed to get verification value");
                });
        }

        /// <summary>
        /// Sets label on the control named controlName; when the control is absent or not a
        /// TextControl, an error is logged and nothing is reported back to the callback.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            // controlName is one of ConfigInventry1 to ConfigInventry7, as passed from the switch
            // in the callbacks.
            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("InventoryDynamicLabelMediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            // The as cast yields null rather than throwing for other control types; both failure
            // paths log the same message, so the log cannot tell a missing control from one of the
            // wrong type.
            var textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("InventoryDynamicLabelMediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            textControl.SetLabel(label);
        }
    }
}
