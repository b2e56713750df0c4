/*
 * Shows or hides the differential measurement items whenever the fuel consumption enable setting
 * changes. DeviceValueChanged runs the base handling first. Then, only for a change to that
 * setting, it reads the current value back from the device asynchronously. The callback converts
 * the value to a number and shows six items plus the ClearDifferentialZero control when it equals
 * the Enable member, and hides them otherwise.
 */
using System;
using System.Linq;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Controls;

using SOLRELIO.DeviceUI.Mediators;

using SOLRELIO.DTM5700DTM.Enums;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class <see cref="EnableFuelConsumptionMediator"/> provides implementation of UI mediator for Enable Fuel Consumption type control
    /// </summary>
    internal class EnableFuelConsumptionMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public EnableFuelConsumptionMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method used to control visibility of properties based on selection of controller
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // Base handling runs for every change, before the item name filter below.
            base.DeviceValueChanged(sender, eventArgs);

            // eventArgs and its Item are dereferenced directly, so the caller must always supply
            // both.
            if (eventArgs.Item.Name == Commands.FuelConsumptionProps.EnableFuelConsumptionType)
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item(Commands.FuelConsumptionProps.EnableFuelConsumptionType));

                // The current setting is fetched from the device through Device.ReadAsync, not
                // taken from eventArgs, and the visibility change happens only when that read
                // completes.
                _DeviceWidget.Device.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, itemCollection,
                   delegate (SOLRELIO.Client.ReadResponse readResponse)
                   {
                       // The widget and device are rechecked because the callback runs later, when
                       // the read response arrives.
                       if (_DeviceWidget == null
                       || _DeviceWidget.Device == null
                       || readResponse == null
                       || readResponse.ResultCollection == null)
                       {
                           _Log.Error("EnableFuelConsumptionMediator :: EnableFuelConsumptionType : value is NULL");
                           return;
                       }

                       var itemValueResultCollection = readResponse.ResultCollection;

                       if (itemValueResultCollection.Contains(Commands.FuelConsumptionProps.EnableFuelConsumptionType)
                           && itemValueResultCollection[Commands.FuelConsumptionProps.EnableFuelConsumptionType].Value != null)
                       {
                           // Convert.ToInt16 throws if the text is not a whole number within the
                           // Int16 range, such as a fractional or non-numeric string.
                           var index = Convert.ToInt16(itemValueResultCollection[Commands.FuelConsumptionProps.EnableFuelConsumptionType].Value.ToString());
                           // Any value other than Enable, including unknown codes, takes the hide
                           // branch, so the items are hidden by default.
                           if (index == (int)Commands.FuelConsumptionProps.FuelConsumption.Enable)
                           {
                               // ClearDifferentialZero is toggled as a control rather than as an
                               // item, so it is looked up and its Visible flag set directly; a
                               // missing control is skipped.
                               _DeviceWidget.ShowItem("ExternalDeviceTag1");
                               _DeviceWidget.ShowItem("DifferentialLowFlowCutoff");
                               _DeviceWidget.ShowItem("DifferentialDamping");
                               _DeviceWidget.ShowItem("DifferentialZeroLow");
                               _DeviceWidget.ShowItem("DifferentialZeroMax");
                               _DeviceWidget.ShowItem("DifferentialAutoZero");
                               IControl control = _DeviceWidget.GetControl("ClearDifferentialZero");
                               if (control != null)
                               {
                                   control.Visible = true;
                               }
                           }
                           else
                           {
                               _DeviceWidget.HideItem("ExternalDeviceTag1");
                               _DeviceWidget.HideItem("DifferentialLowFlowCutoff");
                               _DeviceWidget.HideItem("DifferentialDamping");
                               _DeviceWidget.HideItem("DifferentialZeroLow");
                               _DeviceWidget.HideItem("DifferentialZeroMax");
                               _DeviceWidget.HideItem("DifferentialAutoZero");
                               IControl control = _DeviceWidget.GetControl("ClearDifferentialZero");
                               if (control != null)
                               {
                                   control.Visible = false;
                               }
                           }
                       }
                   });
            }
        }
    }
}
