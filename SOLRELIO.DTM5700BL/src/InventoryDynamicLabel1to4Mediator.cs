/*
 * Reads four device parameters, Totalizer8InvDevicelabel through Totalizer11InvDevicelabel, and
 * shows each trimmed value as the label of a text control named ConfigInventry1 through
 * ConfigInventry4. The same read-and-apply sequence runs from two entry points,
 * InitializeSubscription and AfterSubscribe, so the labels are set both when the subscription is
 * initialized and again after it completes. Each entry point checks the widget and its device,
 * sends one asynchronous read, and does the label work inside the read callback, which calls
 * SetDynamicLabel once for each value that is not null. SetDynamicLabel finds the named control
 * and applies the text only if it is a TextControl.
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
    /// Parameter N maps to control ConfigInventry(N - 7): Totalizer8 feeds ConfigInventry1 and
    /// Totalizer11 feeds ConfigInventry4.
    /// </summary>
    class InventoryDynamicLabel1to4Mediator : WidgetMediatorBase
    {
        /// <summary>
        /// Besides passing every argument to the base, stores the logger in _Log, which every error
        /// and debug message below is written through.
        /// </summary>
        public InventoryDynamicLabel1to4Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
               : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// The base handler runs first; this method then only starts the read and returns, so the
        /// labels change later, when the callback runs.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and device there is no AsyncIO or session to read with, so the
            // method logs and leaves every label as it was.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("InventoryDynamicLabel1to4Mediator :: AfterSubscribe : verification value is NULL");
                return;
            }

            // These four names are repeated in the callback's Contains checks and in its loop
            // array; all three lists must be kept in step when a label is added or removed.
            SOLRELIO.Data.ItemCollection itemCollection_Read = new SOLRELIO.Data.ItemCollection();

            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer8InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer9InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer10InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer11InvDevicelabel"));

            // The read is sent with priority 0 under the widget's current session ID; the lambda
            // is the completion callback and receives the whole response at once.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID },
                itemCollection_Read,
                (readResponse) =>
                {
                    // The callback runs after AfterSubscribe has returned, so the widget and
                    // device are read again here rather than relying on the earlier check.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("InventoryDynamicLabel1to4Mediator :: AfterSubscribe : verification value is NULL");
                        return;
                    }

                    // All-or-nothing: a null response or result set, a status that
                    // StatusCode.IsGood rejects, or any one of the four names absent means no
                    // label is touched and only the debug line below is logged.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection.Contains("Totalizer8InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer9InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer10InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer11InvDevicelabel"))
                    {
                        // Names are visited in the fixed order 8, 9, 10, 11, so the controls are
                        // set in order 1 to 4; each call stands alone, so a failed control does
                        // not stop the others.
                        foreach (var resultItem in new string[] { "Totalizer8InvDevicelabel", "Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel", "Totalizer11InvDevicelabel" })
                        {
                            // A name that is present but holds a null value is skipped alone; its
                            // control keeps whatever label it already showed while the other three
                            // are still updated.
                            if (readResponse.ResultCollection[resultItem].Value == null)
                            {
                                continue;
                            }
                            switch (resultItem)
                            {
                                case "Totalizer8InvDevicelabel":
                                    {
                                        // The value is converted with ToString and trimmed, so a
                                        // device string of "  Tank A  " becomes the label "Tank
                                        // A".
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
                            }
                        }

                        // Returning here keeps the failure message below from being logged after a
                        // successful pass, even if some values were skipped as null.
                        return;
                    }
                    _Log.Debug("InventoryDynamicLabel1to4Mediator :: AfterSubscribe : Failed to get verification value");
                });
        }

        /// <summary>
        /// Runs the same read and label mapping as AfterSubscribe after the base initialization;
        /// the two methods differ only in their log text, so any change to names or control mapping
        /// has to be made in both.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("InventoryDynamicLabel1to4Mediator :: InitializeSubscription : verification value is NULL");
                return;
            }

            SOLRELIO.Data.ItemCollection itemCollection_Read = new SOLRELIO.Data.ItemCollection();

            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer8InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer9InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer10InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer11InvDevicelabel"));

            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID },
                itemCollection_Read,
                (readResponse) =>
                {
                    // Same re-check as in AfterSubscribe, since this callback also runs after its
                    // method has returned.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("InventoryDynamicLabel1to4Mediator :: InitializeSubscription : verification value is NULL");
                        return;
                    }

                    // Same all-or-nothing test: one missing name or a bad status leaves all four
                    // labels unchanged.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection.Contains("Totalizer8InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer9InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer10InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer11InvDevicelabel"))
                    {
                        foreach (var resultItem in new string[] { "Totalizer8InvDevicelabel", "Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel", "Totalizer11InvDevicelabel" })
                        {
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
                            }
                        }

                        return;
                    }
                    _Log.Debug("InventoryDynamicLabel1to4Mediator :: InitializeSubscription : Failed to get verification value");
                });
        }

        /// <summary>
        /// Applies label to the control named controlName; when the control is missing or of
        /// another type, nothing is thrown back to the callback and only an error is logged.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            // controlName is one of ConfigInventry1 to ConfigInventry4, as passed from the switch
            // in the callbacks.
            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("InventoryDynamicLabel1to4Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            // The as cast yields null for any control that is not a TextControl, so such a control
            // is logged and left unchanged rather than raising a cast error; both failure paths
            // log the same message, so the log does not tell them apart.
            var textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("InventoryDynamicLabel1to4Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            textControl.SetLabel(label);
        }
    }
}
