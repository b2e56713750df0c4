/*
 * Shows the alert details that match the device's current abort code. Execute reads "AbortCode"
 * synchronously, deactivates the widget, then walks the groups of the "dtmAlertSection"
 * configuration section. It combines each group's name with the code to pick a specific
 * function-check-failed widget. If no group and code combine into a known case, the generic
 * "AlertConditionFunctionCheckFailedWidget" is launched instead, and the widget is reactivated at
 * the end.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Data;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ViewFunctionCheckFailedDetailsOperation : OperationBase
    {
        private IWidgetController Controller;

        public ViewFunctionCheckFailedDetailsOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            Controller = deviceDataConfiguration;
        }

        public override bool Execute()
        {
            // A missing widget returns false silently, with nothing logged or read.
            if (this._DeviceWidget == null || this._DeviceWidget.Widget == null)
            {
                return false;
            }

            Boolean isFaultyFactorFound = false;
            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("AbortCode"));
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            // Reads the single AbortCode item through the widget's device at Immediate priority.
            ItemValueResultCollection itemValueResultCollection = this._DeviceWidget.Device.ReadSync(new OperationContext
            {
                Priority = ClientPriority.Immediate,
            }, readItems, out diagnosticInfoCollection);

            // Deactivated only after the read, so the widget stays active while the device is
            // queried.
            this._DeviceWidget.Widget.DeactivateWidget();

            // A null or empty read result skips all launches, yet the widget is still reactivated
            // and true returned.
            if (itemValueResultCollection != null && itemValueResultCollection.Count > 0)
            {
                int val;
                // If the value does not parse as an integer, val stays 0. A group named
                // "FunctionCheckFailedz" then turns that into "FunctionCheckFailedz0", which
                // launches the generic widget.
                int.TryParse(itemValueResultCollection["AbortCode"].Value.ToString(), out val);

                // A null section skips the lookup entirely, including the generic fallback below.
                Section dtmAlertSection = ((Configuration.Configuration)Device.DeviceConfiguration).GetSection("dtmAlertSection");

                if (dtmAlertSection != null)
                {
                    foreach (DTMAlertGroupDefinition group in dtmAlertSection.Children)
                    {

                        // The switch key is the group name plus the code. For example, a group
                        // named "FunctionCheckFailedc" with abort code 5 gives
                        // "FunctionCheckFailedc5" and launches widget c. Every group is tested, so
                        // each matching group launches its own widget.
                        switch (group.Name + val.ToString())
                        {
                            case "FunctionCheckFaileda1":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgeta", PopupType.SubMenu);
                                break;
                            case "FunctionCheckFailedb3":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetb", PopupType.SubMenu);
                                break;
                            case "FunctionCheckFailedc5":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetc", PopupType.SubMenu);
                                break;
                            case "FunctionCheckFailedd8":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetd", PopupType.SubMenu);
                                break;
                            case "FunctionCheckFailede13":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgete", PopupType.SubMenu);
                                break;
                            case "FunctionCheckFailedf14":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetf", PopupType.SubMenu);
                                break;
                            case "FunctionCheckFailedg15":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetg", PopupType.SubMenu);
                                break;
                            // These codes under the "FunctionCheckFailedz" group share the generic
                            // widget.
                            case "FunctionCheckFailedz0":
                            case "FunctionCheckFailedz2":
                            case "FunctionCheckFailedz4":
                            case "FunctionCheckFailedz6":
                            case "FunctionCheckFailedz7":
                            case "FunctionCheckFailedz9":
                            case "FunctionCheckFailedz10":
                            case "FunctionCheckFailedz11":
                            case "FunctionCheckFailedz12":
                                isFaultyFactorFound = true;
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidget", PopupType.SubMenu);
                                break;
                            default:
                                break;
                        }
                    }

                    // Fallback when no group combined with the code into any case, for example
                    // code 3 with only group a configured.
                    if (!isFaultyFactorFound)
                    {
                        this.Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidget", Common.PopupType.SubMenu);
                    }
                }
            }

            // Checked again before reactivating; if the widget is gone, false is returned instead.
            if (this._DeviceWidget == null || this._DeviceWidget.Widget == null)
            {
                return false;
            }

            this._DeviceWidget.Widget.ActivateWidget();
            return true;
        }
    }
}
