/*
 * Reads three device parameters, Totalizer12InvDevicelabel through Totalizer14InvDevicelabel, and
 * shows each trimmed value as the label of a text control named ConfigInventry5 through
 * ConfigInventry7. InitializeSubscription and AfterSubscribe each check the widget and device,
 * send one asynchronous read, and in the read callback call SetDynamicLabel for each parameter, so
 * the labels are set at both points in the subscription. SetDynamicLabel finds the named control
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
    /// Parameter N maps to control ConfigInventry(N - 7): Totalizer12 feeds ConfigInventry5 and
    /// Totalizer14 feeds ConfigInventry7.
    /// </summary>
    class InventoryDynamicLabel5to7Mediator : WidgetMediatorBase
    {
        /// <summary>
        /// Stores the logger in _Log in addition to passing it to the base; all messages below go
        /// through _Log.
        /// </summary>
        public InventoryDynamicLabel5to7Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
               : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// The base handler runs first; this method only starts the read, and the labels change
        /// later when the callback runs.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and device there is nothing to read from, so the method logs and
            // leaves the labels as they are.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("InventoryDynamicLabel5to7Mediator :: AfterSubscribe : verification value is NULL");
                return;
            }

            SOLRELIO.Data.ItemCollection itemCollection_Read = new SOLRELIO.Data.ItemCollection();

            // These three names are repeated in the Contains checks and loop arrays of both
            // callbacks; keep all of them in step when changing which parameters are shown.
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer12InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer13InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer14InvDevicelabel"));

            // The read is sent at priority 0 under the widget's current session; the lambda
            // receives the whole response at once.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID },
                itemCollection_Read,
                (readResponse) =>
                {
                    // The callback runs after this method has returned, so the widget and device
                    // are checked again here.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("InventoryDynamicLabel5to7Mediator :: AfterSubscribe : verification value is NULL");
                        return;
                    }

                    // A null response or result set, a status that StatusCode.IsGood rejects, or
                    // any of the three names absent skips all three labels and logs only the debug
                    // line below.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection.Contains("Totalizer12InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer13InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer14InvDevicelabel"))
                    {
                        // Visits 12, 13 and 14 in that order, setting ConfigInventry5, 6 and 7;
                        // each SetDynamicLabel call stands alone.
                        foreach (var resultItem in new string[] { "Totalizer12InvDevicelabel", "Totalizer13InvDevicelabel", "Totalizer14InvDevicelabel" })
                        {
                            switch (resultItem)
                            {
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
                        // successful pass.
                        return;
                    }
                    _Log.Debug("InventoryDynamicLabel5to7Mediator :: AfterSubscribe : Failed to get verification value");
                });
        }

        /// <summary>
        /// Same read and label update as AfterSubscribe, started after the base initialization; the
        /// two differ in their log text and in the loop array below.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("InventoryDynamicLabel5to7Mediator :: InitializeSubscription : verification value is NULL");
                return;
            }

            SOLRELIO.Data.ItemCollection itemCollection_Read = new SOLRELIO.Data.ItemCollection();

            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer12InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer13InvDevicelabel"));
            itemCollection_Read.Add(new SOLRELIO.Data.Item("Totalizer14InvDevicelabel"));

            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID },
                itemCollection_Read,
                (readResponse) =>
                {
                    // Re-checked because the callback runs after InitializeSubscription has
                    // returned.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("InventoryDynamicLabel5to7Mediator :: InitializeSubscription : verification value is NULL");
                        return;
                    }

                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status)
                        && readResponse.ResultCollection.Contains("Totalizer12InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer13InvDevicelabel")
                        && readResponse.ResultCollection.Contains("Totalizer14InvDevicelabel"))
                    {
                        // This array also lists Totalizer8 to Totalizer11, which were not part of
                        // the read; they match no case in the switch, and the result lookup sits
                        // inside the cases, so nothing is looked up or set for those four names
                        // and only 12, 13 and 14 reach SetDynamicLabel.
                        foreach (var resultItem in new string[] { "Totalizer8InvDevicelabel", "Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel",
                                                                  "Totalizer11InvDevicelabel", "Totalizer12InvDevicelabel", "Totalizer13InvDevicelabel", "Totalizer14InvDevicelabel"})
                        {
                            switch (resultItem)
                            {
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
                    _Log.Debug("InventoryDynamicLabel5to7Mediator :: InitializeSubscription : Failed to get verification value");
                });
        }

        /// <summary>
        /// Applies label to the control named controlName; a missing control or one that is not a
        /// TextControl is logged as an error and left unchanged, with nothing reported back to the
        /// caller.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("InventoryDynamicLabel5to7Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            // The as cast gives null instead of throwing for other control types; both failure
            // paths write the same message.
            var textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("InventoryDynamicLabel5to7Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }

            textControl.SetLabel(label);
        }
    }

}
