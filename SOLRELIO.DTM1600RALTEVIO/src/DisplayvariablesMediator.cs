/*
 * Tracks which device items have reported a value and, once a fixed set of totalizer and inventory
 * label items plus the sensor type code have all been seen, refreshes the enumeration lists of the
 * display variable and PV screen slot items. DeviceValueChanged records each distinct item name in
 * _TotalizerLst and resets _SubscriptionCount. AfterSubscribe counts subscription completions and
 * calls ListedTotalizerRefreshItems when that count reaches three. Both handlers call the base
 * implementation before doing their own work. GetPrefixLabel separately maps configuration item
 * names to localized strings from the device resource provider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using NLog;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO
{
 internal partial class DisplayvariablesMediator : WidgetMediatorBase
    {
        #region constructor

        #region public DisplayvariablesMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
    
        /// <summary>
        /// This is the constructor for DisplayvariablesMediator class. The widget data configuration should be passed as a required parameter to constructor.
        /// </summary>
        /// <param name="name">It stores the name of the control class set as Mediator's name properties</param>
        /// <param name="dataConfiguration">It is an argument which set datacofiguration from IWidgetController.</param>
        /// <param name="widgetDefinition">It is an argument which set widgetDefinition.</param>
        /// <param name="logger">It is an argument which set NLog Logger Instance.</param>
        public DisplayvariablesMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The logger is stored in _Log as well as passed to the base, so the error paths in
            // this class can write to it.
            _Log = logger;
        }
        #endregion

        #endregion

        /// <summary>
        /// Counts AfterSubscribe calls since the last device value change. It starts at zero and is
        /// set back to zero by every DeviceValueChanged call.
        /// </summary>
        int _SubscriptionCount;
        /// <summary>
        /// Holds the distinct names of every item that has raised DeviceValueChanged.
        /// ListedTotalizerRefreshItems reads it to decide whether all required label items have
        /// arrived. The list is never cleared here, so it keeps growing with each new name.
        /// </summary>
        List<string> _TotalizerLst = new List<string>();

        #region public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)

        /// <summary>
        /// This method is called after the device item subscriptions have been completed.
        /// Write your code here to call a method to handle any special processing needed after
        /// device item subscriptions for the widget have been subscribed.
        /// The eventArgs.Response.ResultCollection will contain the DeviceItemResult collection.
        /// </summary>
        /// <param name="sender">It is an argument which set sender of AfterSubscribe.</param>
        /// <param name="eventArgs">It is an argument which set passed SubscriptionEvent</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs first, so its subscription processing is done before the
            // counter is checked.
            base.AfterSubscribe(sender, eventArgs);
            _SubscriptionCount++;
            // The test is for equality, so the refresh fires only on the third completion in a row
            // without a value change in between. For example, the sequence subscribe, subscribe,
            // subscribe triggers it. The sequence subscribe, value change, subscribe, subscribe
            // does not, because the value change sets the count back to 0 and only two completions
            // follow.
            if(_SubscriptionCount == 3)
            {
                ListedTotalizerRefreshItems();
            }
        }
        #endregion


        #region public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)

        /// <summary>
        /// This method records the names of the items whose device values have changed.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // This guard returns before the counter is reset, so a missing list leaves
            // _SubscriptionCount unchanged.
            if (_TotalizerLst == null)
            {
                _Log.Error("DisplayvariablesMediator :: DeviceValueChanged : _TotalizerLst is Null.");
                return;
            }
            // Any value change restarts the count of three subscription completions, which
            // postpones the refresh until the subscriptions settle again.
            _SubscriptionCount = 0;

            // The Contains check keeps each name in the list only once, even when the same item
            // reports many times.
            if (!_TotalizerLst.Contains(eventArgs.Item.Name))
            {
                _TotalizerLst.Add(eventArgs.Item.Name);
            }
        }
        #endregion

        #region private void ListedTotalizerRefreshItems()

        /// <summary>
        /// This method is called to refresh the display variable items once all Totalizer items are known.
        /// </summary>
        private void ListedTotalizerRefreshItems()
        {
            // Without a widget and a device there is nothing to refresh, so the method logs an
            // error and returns without touching the display items.
            if ((_DeviceWidget == null) || (_DeviceWidget.Device == null))
            {
                _Log.Error("DisplayvariablesMediator :: DeviceValueChanged : _DeviceWidget or Device is Null.");
                return;
            }

            // All 29 names must be present: the seven totalizer and seven inventory device labels,
            // the matching 14 user defined names, and SensorTypeCode. The widget must also be
            // named DisplayvariablesWidget. If any one of these is missing, nothing is refreshed
            // on this pass, and the next attempt needs another run of three subscription
            // completions.
            if (_TotalizerLst.Contains("Totalizer1Devicelabel")
                && _TotalizerLst.Contains("Totalizer2Devicelabel")
                && _TotalizerLst.Contains("Totalizer3Devicelabel")
                && _TotalizerLst.Contains("Totalizer4Devicelabel")
                && _TotalizerLst.Contains("Totalizer5Devicelabel")
                && _TotalizerLst.Contains("Totalizer6Devicelabel")
                && _TotalizerLst.Contains("Totalizer7Devicelabel")
                && _TotalizerLst.Contains("Totalizer8InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer9InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer10InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer11InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer12InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer13InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer14InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer1UserDefinedName")
                && _TotalizerLst.Contains("Totalizer2UserDefinedName")
                && _TotalizerLst.Contains("Totalizer3UserDefinedName")
                && _TotalizerLst.Contains("Totalizer4UserDefinedName")
                && _TotalizerLst.Contains("Totalizer5UserDefinedName")
                && _TotalizerLst.Contains("Totalizer6UserDefinedName")
                && _TotalizerLst.Contains("Totalizer7UserDefinedName")
                && _TotalizerLst.Contains("Totalizer8InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer9InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer10InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer11InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer12InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer13InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer14InvUserDefinedName")
                && _TotalizerLst.Contains("SensorTypeCode")
                && (_DeviceWidget.Name == "DisplayvariablesWidget"))
            {
                // Rebuilds the enumeration lists of the 15 display process variables and the two
                // PV screen slots, 17 items in all, in a fixed order.
                RefreshEnumItems("DisplayProcessVariable1");
                RefreshEnumItems("DisplayProcessVariable2");
                RefreshEnumItems("DisplayProcessVariable3");
                RefreshEnumItems("DisplayProcessVariable4");
                RefreshEnumItems("DisplayProcessVariable5");
                RefreshEnumItems("DisplayProcessVariable6");
                RefreshEnumItems("DisplayProcessVariable7");
                RefreshEnumItems("DisplayProcessVariable8");
                RefreshEnumItems("DisplayProcessVariable9");
                RefreshEnumItems("DisplayProcessVariable10");
                RefreshEnumItems("DisplayProcessVariable11");
                RefreshEnumItems("DisplayProcessVariable12");
                RefreshEnumItems("DisplayProcessVariable13");
                RefreshEnumItems("DisplayProcessVariable14");
                RefreshEnumItems("DisplayProcessVariable15");
                RefreshEnumItems("PVScreenSlot1");
                RefreshEnumItems("PVScreenSlot2");
            }
        }

        #endregion

        #region private string GetPrefixLabel(string itemName)

        /// <summary>
        /// This method returns the resource label for a Totalizer or Inventory item.
        /// </summary>
        /// <param name="itemName">itemName</param>
        private string GetPrefixLabel(string itemName)
        {
            // Starts as the empty string, which is the result for every input that is rejected or
            // not matched below.
            string endingText = string.Empty;
            // Returns the empty string when there is no device, no resource provider, or a null or
            // empty item name, so callers never get null from these guards.
            if ((Device == null) || (Device.ResourceProvider == null || string.IsNullOrEmpty(itemName)))
            {
                return endingText;
            }
            // The match is exact and case-sensitive. For example, "ConfigTotalizer3" reads
            // resource key res_configtotalizer3, while "configtotalizer3" matches no case and
            // returns the empty string.
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer1");
                        break;
                    }
                case "ConfigTotalizer2":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer2");
                        break;
                    }
                case "ConfigTotalizer3":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer3");
                        break;
                    }
                case "ConfigTotalizer4":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer4");
                        break;
                    }
                case "ConfigTotalizer5":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer5");
                        break;
                    }
                case "ConfigTotalizer6":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer6");
                        break;
                    }
                case "ConfigTotalizer7":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configtotalizer7");
                        break;
                    }
                // The inventory cases are matched on the spelling ConfigInventry but read resource
                // keys spelled res_configinventoryN. For example, "ConfigInventry2" returns
                // GetString("res_configinventory2").
                case "ConfigInventry1":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory1");
                        break;
                    }
                case "ConfigInventry2":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory2");
                        break;
                    }
                case "ConfigInventry3":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory3");
                        break;
                    }
                case "ConfigInventry4":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory4");
                        break;
                    }
                case "ConfigInventry5":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory5");
                        break;
                    }
                case "ConfigInventry6":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory6");
                        break;
                    }
                case "ConfigInventry7":
                    {
                        endingText = Device.ResourceProvider.GetString("res_configinventory7");
                        break;
                    }
            }

            // Returns whatever the resource provider gave for a matched name, or the empty string
            // for any name outside the fourteen cases.
            return endingText;
        }

        #endregion
    }
}
