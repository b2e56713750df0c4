/*
 * Reads the device's AbortCode item, walks the alert group definitions in the "dtmAlertSection"
 * configuration section, and launches the function-check-failed use case that matches each pair of
 * group name and code. The widget stays deactivated from the moment the read returns until the
 * lookup is done, then is reactivated. Execute returns false when no widget is attached before or
 * after the lookup, and true otherwise, whether or not any use case was launched.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// function Execute reads AbortCode,then opens up a dialog box as per AbortCode value
    /// </summary>
    internal class ViewFunctionCheckFailedDetailsOperation : OperationBase
    {
        /// <summary>
        /// Holds the same controller object that the constructor also passes to the base class.
        /// </summary>
        IWidgetController Controller;

        public ViewFunctionCheckFailedDetailsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            Controller = deviceDataConfiguration;
        }

        public bool Execute()
        {
            // Without a widget there is nothing to deactivate or reactivate, so the operation
            // stops before any device read.
            if (_DeviceWidget == null || _DeviceWidget.Widget == null)
                return false;

            ItemCollection readItems = new ItemCollection()
            {
                new Item("AbortCode"),
            };

            DiagnosticInfoCollection diag = null;
            // The read is synchronous, so the widget is deactivated only after it returns; diag is
            // received but not examined here.
            ItemValueResultCollection itemValues = _DeviceWidget.Device.ReadSync(new OperationContext()
            {
                Priority = 1
            }, readItems, out diag);

            _DeviceWidget.Widget.DeactivateWidget();

            // When the read yields nothing, no use case is launched, but the widget is still
            // reactivated below.
            if (itemValues != null && itemValues.Count > 0)
            {
                int abortCode;
                // A failed parse leaves abortCode at 0. The code is then read as 0 and matches only a
                // group whose key ends in "0", such as "FunctionCheckFailedz0".
                Int32.TryParse(itemValues["AbortCode"].Value.ToString(), out abortCode);

                // The cast to Configuration throws if the device configuration is of another type,
                // while the as-cast yields null for a non-Section, which skips the lookup.
                var alertDetailsSection = ((SOLRELIO.Configuration.Configuration)Device.DeviceConfiguration).GetSection("dtmAlertSection") as Section;
                if (alertDetailsSection != null)
                    foreach (var i in alertDetailsSection.Children)
                    {
                        string name = ((DTMAlertGroupDefinition)i).Name;
                        // The key joins each group's name with the decimal code. For example, a
                        // group named "FunctionCheckFailedc" with code 5 gives
                        // "FunctionCheckFailedc5" and launches the c widget, while the same group
                        // with code 3 falls to default and launches nothing. Every child whose key
                        // matches launches its use case.
                        switch (name + abortCode)
                        {
                            case "FunctionCheckFaileda1":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgeta", PopupType.LoadingScreen);
                                break;
                            case "FunctionCheckFailedb3":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetb", PopupType.LoadingScreen);
                                break;
                            case "FunctionCheckFailedc5":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetc", PopupType.LoadingScreen);
                                break;
                            case "FunctionCheckFailedd8":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetd", PopupType.LoadingScreen);
                                break;
                            case "FunctionCheckFailede13":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgete", PopupType.LoadingScreen);
                                break;
                            case "FunctionCheckFailedf14": Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetf", PopupType.LoadingScreen);
                                break;
                            case "FunctionCheckFailedg15":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidgetg", PopupType.LoadingScreen);
                                break;
                            // Under the z group, codes 0, 2, 4, 6, 7, 9, 10, 11 and 12 all open
                            // the same generic widget.
                            case "FunctionCheckFailedz0":
                            case "FunctionCheckFailedz2":
                            case "FunctionCheckFailedz4":
                            case "FunctionCheckFailedz6":
                            case "FunctionCheckFailedz7":
                            case "FunctionCheckFailedz9":
                            case "FunctionCheckFailedz10":
                            case "FunctionCheckFailedz11":
                            case "FunctionCheckFailedz12":
                                Device.LaunchUseCase("AlertConditionFunctionCheckFailedWidget", PopupType.LoadingScreen);
                                break;
                            default:
                                break;
                        }
                    }
            }
            // If the widget is gone at this point, false is returned even though use cases may
            // already have been launched.
            if (_DeviceWidget == null || _DeviceWidget.Widget == null)
                return false;

            _DeviceWidget.Widget.ActivateWidget();
            return true;
        }
    }
}
