/*
 * Fills the ConfigTotalizer1 to 4 text controls with device-supplied names, without any button
 * handling. AfterSubscribe and InitializeSubscription each issue the same low-priority background
 * read of the four label items. Their callbacks apply each trimmed non-null result to its control
 * only when the reply is good and holds all four names. Labels therefore come only from read
 * replies, never from values the widget already holds. A null widget or device is logged as an
 * error in AfterSubscribe but as a debug message in InitializeSubscription, and an unusable reply
 * is logged at debug level in both.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    internal class TotalizerDynamicLabel1to4Mediator : WidgetMediatorBase
    {
        public TotalizerDynamicLabel1to4Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Assigned from the logger argument because every guard and failure path below writes
            // through _Log.
            _Log = logger;
        }

        /// <summary>
        /// Requests the label items again after subscription, so the labels reflect the device even
        /// if the read started by InitializeSubscription failed or came back incomplete.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and device there is no session or async channel to read through, so
            // the method stops here.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("TotalizerDynamicLabel1to4Mediator :: AfterSubscribe :verification value is NULL");
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("Totalizer1Devicelabel"));
            items.Add(new Item("Totalizer2Devicelabel"));
            items.Add(new Item("Totalizer3Devicelabel"));
            items.Add(new Item("Totalizer4Devicelabel"));

            // The read is queued at low background priority in the widget's session.
            OperationContext context = new OperationContext() { Priority = OperationPriority.BackgroundLow, SessionID = _DeviceWidget.SessionID };
            _DeviceWidget.AsyncIO.ReadAsync(context, items, delegate(ReadResponse readResponse)
            {
                // The callback runs after the request was issued, so the widget and device are
                // checked again before use.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("TotalizerDynamicLabel1to4Mediator :: AfterSubscribe :verification value is NULL");
                    return;
                }
                // Requires a good status and all four names in the result. Otherwise the else
                // branch logs at debug level and no label changes.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel"))
                {
                    // The fixed list keeps the order 1 to 4 and visits only the names checked
                    // above, so the default branch is never taken. A null result for one name
                    // skips just that label.
                    foreach (var item in new string[] { "Totalizer1Devicelabel", "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel" })
                    {
                        if (readResponse.ResultCollection[item].Value == null)
                        {
                            continue;
                        }
                        switch (item)
                        {
                            case "Totalizer1Devicelabel":
                                // A result whose Value is null is skipped before this switch.
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer1");
                                break;
                            case "Totalizer2Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer2");
                                break;
                            case "Totalizer3Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer3");
                                break;
                            case "Totalizer4Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer4");
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Logged at debug level, so a failed label read does not appear as an error.
                    _Log.Debug("TotalizerDynamicLabel1to4Mediator :: AfterSubscribe : Failed to get verification value");
                }

            });
        }

        /// <summary>
        /// Performs the same read and label update as AfterSubscribe. The only difference is that a
        /// missing widget or device is logged at debug level instead of as an error.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Debug("TotalizerDynamicLabel1to4Mediator :: InitializeSubscription : verification value is NULL");
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("Totalizer1Devicelabel"));
            items.Add(new Item("Totalizer2Devicelabel"));
            items.Add(new Item("Totalizer3Devicelabel"));
            items.Add(new Item("Totalizer4Devicelabel"));

            // The request uses the same low background priority and the widget's session ID as the
            // read in AfterSubscribe.
            OperationContext context = new OperationContext() { Priority = OperationPriority.BackgroundLow, SessionID = _DeviceWidget.SessionID };
            _DeviceWidget.AsyncIO.ReadAsync(context, items, delegate(ReadResponse readResponse)
            {
                // Rechecked because the reply can arrive after the widget or its device is gone.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Debug("TotalizerDynamicLabel1to4Mediator :: InitializeSubscription : verification value is NULL");
                    return;
                }
                // All or nothing: a bad status or any missing name leaves every label as it was.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel"))
                {
                    // Each present, non-null result is trimmed and sent to its matching control.
                    // For example, " Total 2 " becomes "Total 2" on ConfigTotalizer2.
                    foreach (var item in new string[] { "Totalizer1Devicelabel", "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel" })
                    {
                        if (readResponse.ResultCollection[item].Value == null)
                        {
                            continue;
                        }
                        switch (item)
                        {
                            case "Totalizer1Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer1");
                                break;
                            case "Totalizer2Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer2");
                                break;
                            case "Totalizer3Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer3");
                                break;
                            case "Totalizer4Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer4");
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Reports a failed or incomplete reply without changing any label.
                    _Log.Debug("TotalizerDynamicLabel1to4Mediator :: InitializeSubscription : Failed to get verification value");
                }

            });
        }

        /// <summary>
        /// Sets the text only when the control exists and is a TextControl, and logs either failure
        /// at debug level. The caller must have checked _DeviceWidget for null.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            IControl lblControl = _DeviceWidget.GetControl(controlName);
            if (lblControl == null)
            {
                _Log.Debug("TotalizerDynamicLabel1to4Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }
            TextControl lblTotalizerControl = lblControl as TextControl;
            if (lblTotalizerControl == null)
            {
                _Log.Debug("TotalizerDynamicLabel1to4Mediator :: SetDynamicLabel : verification value is NULL");
                return;
            }
            lblTotalizerControl.SetLabel(label);
        }
    }
}
