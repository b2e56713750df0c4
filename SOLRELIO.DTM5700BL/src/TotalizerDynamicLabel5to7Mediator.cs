/*
 * Reads the device labels of totalizers 5, 6 and 7 and sets each trimmed value as the label of the
 * matching text control, ConfigTotalizer5 to ConfigTotalizer7. The same asynchronous read is
 * issued from AfterSubscribe and from InitializeSubscription. Each response handler checks the
 * widget again, because it may be gone by then. Labels change only when the status is good and all
 * three items are present. Otherwise a debug line is logged and the labels keep their current
 * text. SetDynamicLabel finds the control by name and ignores it unless it is a TextControl.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using System.Windows;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Works through the inherited _DeviceWidget; every handler returns early when it or its Device
    /// is null.
    /// </summary>
    class TotalizerDynamicLabel5to7Mediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        #region Methods

        public TotalizerDynamicLabel5to7Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

            // The base runs first so its subscription handling is done before the label read
            // starts.
            base.AfterSubscribe(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("TotalizerDynamicLabel5to7Mediator :: AfterSubscribe :verification value is NULL");
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            // These item names are also the keys looked up in the response, so they must match the
            // strings in the checks and the switch below.
            itemCollection.Add(new Item("Totalizer5Devicelabel"));
            itemCollection.Add(new Item("Totalizer6Devicelabel"));
            itemCollection.Add(new Item("Totalizer7Devicelabel"));

            // Read at priority 0 within the widget's own session; the response arrives later
            // through the lambda.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0, SessionID = _DeviceWidget.SessionID}, itemCollection, (ReadResponse readResponse) =>
                    {
                        // Checked again because the widget can be torn down between the request
                        // and the response.
                        if (_DeviceWidget == null || _DeviceWidget.Device == null)
                        {
                            _Log.Error("TotalizerDynamicLabel5to7Mediator :: AfterSubscribe :verification value is NULL");
                            return;
                        }

                        // All three items must be present or none is applied. The indexers below
                        // rely on these Contains checks.
                        if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                        {
                            string[] totalizerArray =
                            { 
                                "Totalizer5Devicelabel",
                                "Totalizer6Devicelabel",
                                "Totalizer7Devicelabel"
                            };
                            foreach (string item in totalizerArray)
                            {
                                // Maps each item to its control. For example, a
                                // Totalizer6Devicelabel value of " Mass " becomes "Mass" on
                                // ConfigTotalizer6.
                                switch (item)
                                {
                                    case "Totalizer5Devicelabel":
                                        SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer5");
                                        break;
                                    case "Totalizer6Devicelabel":
                                        SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer6");
                                        break;
                                    case "Totalizer7Devicelabel":
                                        SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer7");
                                        break;
                                }
                            }
                        }
                        else
                            _Log.Debug("TotalizerDynamicLabel5to7Mediator :: AfterSubscribe : Failed to get verification value");
                    });
        }

        public override void InitializeSubscription()
        {
            // Same read as AfterSubscribe, so the labels are also set when the subscription is
            // first initialized.
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Debug("TotalizerDynamicLabel5to7Mediator :: InitializeSubscription : verification value is NULL");
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("Totalizer5Devicelabel"));
            itemCollection.Add(new Item("Totalizer6Devicelabel"));
            itemCollection.Add(new Item("Totalizer7Devicelabel"));
            // Same priority and session as the read in AfterSubscribe; the checks on the response
            // are identical.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0, SessionID = _DeviceWidget.SessionID}, itemCollection, (ReadResponse readResponse) =>
                    {
                        if (_DeviceWidget == null || _DeviceWidget.Device == null)
                        {
                            _Log.Debug("TotalizerDynamicLabel5to7Mediator :: InitializeSubscription : verification value is NULL");
                            return;
                        }

                        if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                        {
                            // The array lists totalizers 1 to 7, but the switch has cases only for
                            // 5 to 7. Entries 1 to 4 match no case, so exactly three labels are
                            // set, as in AfterSubscribe.
                            string[] totalizerArray =
                            { 
                                "Totalizer1Devicelabel",
                                "Totalizer2Devicelabel",
                                "Totalizer3Devicelabel",
                                "Totalizer4Devicelabel",
                                "Totalizer5Devicelabel",
                                "Totalizer6Devicelabel",
                                "Totalizer7Devicelabel"
                            };
                            foreach (string item in totalizerArray)
                            {
                                switch (item)
                                {
                                    case "Totalizer5Devicelabel":
                                        SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer5");
                                        break;
                                    case "Totalizer6Devicelabel":
                                        SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer6");
                                        break;
                                    case "Totalizer7Devicelabel":
                                        SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer7");
                                        break;
                                }
                            }
                        }
                        else
                            _Log.Debug("TotalizerDynamicLabel5to7Mediator :: InitializeSubscription : Failed to get verification value");
                    });
        }

        /// <summary>
        /// Called once per totalizer from the read callbacks. A missing or non-text control is
        /// logged at debug level and skipped, leaving the other labels unaffected.
        /// </summary>
        private void SetDynamicLabel(string label,string controlName)
        {
            IControl control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Debug("TotalizerDynamicLabel5to7Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }
            // The as-cast yields null for any other control type, which is then skipped.
            TextControl textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Debug("TotalizerDynamicLabel5to7Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }
            textControl.SetLabel(label);
        }

        #endregion
    }
}
