/*
 * Drives the enabled state of the PrimaryMaOutputFaultSetting and SecondaryMaOutputFaultSetting
 * controls from the PrimaryOutputFaultCode and SecondaryOutputFaultCode enum items.
 * HandleFaultAction picks the setting control that matches the fault code item. It then passes
 * that item's selected value to EnableDisableControl, which maps the code to enable, disable or no
 * change. UpdateRelatedItems requests an asynchronous re-read of the setting tied to a changed
 * fault code. FocusWindow brings the controller's parent window to the foreground through
 * DTMPopupWindow.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
using SOLRELIO.DTM;

    #endregion

    internal class FaultCodePostActionMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Holds the same controller that is passed to the base constructor; FocusWindow reads its
        /// ParentWindow.
        /// </summary>
        private IWidgetController Controller;
        public FaultCodePostActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
            _Log = logger;
        }
        private void HandleFaultAction(EnumDataItem item)
        {
            // A null item or item name, or a missing widget or device, ends the call with no state
            // change.
            if (item is null || item.Name is null)
            {
                return;
            }

            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    {
                        IControl control = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                        // A missing control is logged and the switch is left, so the enabled state
                        // stays as it was.
                        if (control is null)
                        {
                            _Log.Error("FaultActionMediator :: HandleFaultAction : PrimaryMaOutputFaultSetting control is NULL. return NULL");
                            break;
                        }
                        // The selected entry's value must convert to a 16-bit integer; the result
                        // is the code that EnableDisableControl maps.
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, control);
                    }
                    break;

                case "SecondaryOutputFaultCode":
                    {
                        // Mirrors the primary case for the secondary setting control.
                        IControl control = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                        if (control is null)
                        {
                            _Log.Error("FaultActionMediator :: HandleFaultAction : SecondaryMaOutputFaultSetting control is NULL. return NULL");
                            break;
                        }
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, control);
                    }
                    break;
            }
        }

        /// <summary>
        /// Codes 0 and 1 enable the control, and 240 and 251 disable it. Any other code, for
        /// example 5, matches no case and leaves the control as it is.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            switch (eventType)
            {
                case 0:
                    _DeviceWidget.EnableControl(control);
                    break;

                case 1:
                    _DeviceWidget.EnableControl(control);
                    break;

                case 240:
                case 251:
                    {
                        _DeviceWidget.DisableControl(control);
                    }
                    break;
            }
        }

        #region HouseKeeping Methods

        //This function will refresh items as per the event a control triggered.
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // This method also requires the mediator's own Device, not only the widget's device.
            if (_DeviceWidget is null || _DeviceWidget.Device is null || Device is null)
            {
                return;
            }

            // A PrimaryOutputFaultCode change re-reads only PrimaryMaOutputFaultSetting, and the
            // secondary pair below works the same way. Any other item name requests nothing.
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("PrimaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
        }

        private void FocusWindow()
        {
            // Without a parent window there is nothing to bring forward, so the call does nothing.
            if (Controller.ParentWindow is not null)
            {
                // The parent window is turned into a native handle, which is the form
                // SetForegroundWindow takes.
                IntPtr parent = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(parent);
            }
        }
        #endregion
    }
}
