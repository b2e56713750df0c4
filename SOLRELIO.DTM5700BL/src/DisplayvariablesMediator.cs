/*
 * Keeps the process-variable selector items of two widgets refreshed through RefreshEnumItems, and
 * the widget's name decides which items are refreshed. On the display-variables widget these are
 * fifteen display variables and two PV screen slots. On the HART communication widget they are
 * three variable codes and twenty-four burst-message slots. The refresh runs once, on the first
 * completed subscription, and again whenever one of the fourteen totalizer label items arrives
 * from the device with a value that differs from its device value. A separate helper maps
 * totalizer and inventory configuration item names to localized resource strings.
 */
using System.Text;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using System.Windows;
using System.Windows.Controls;


namespace SOLRELIO.DTM5700BL
{
    class DisplayvariablesMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set by the first AfterSubscribe so that the full refresh there runs at most once per
        /// mediator instance. Nothing in the class clears it, so after that only the label-change
        /// path in DeviceValueChanged refreshes the selectors.
        /// </summary>
        bool IsLabelUpdated;

        public DisplayvariablesMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// The base handler runs first, and only then are the selector items refreshed.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // The flag is set before the name checks. It is used up even when the widget name
            // matches neither branch, so no later subscription refreshes anything.
            if (IsLabelUpdated == false)
            {
                IsLabelUpdated = true;
                // Exact, case-sensitive comparison on the widget name. A widget with any other
                // name gets no refresh from this mediator.
                if (_DeviceWidget.Name == "DisplayvariablesWidget")
                {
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

                    // The two PV screen slots are refreshed together with the fifteen display
                    // variables because they belong to the same widget.
                    RefreshEnumItems("PVScreenSlot1");
                    RefreshEnumItems("PVScreenSlot2");


                }
                // This is a separate if rather than an else-if, but the two names differ, so at
                // most one branch runs for a widget.
                if (_DeviceWidget.Name == "ConfigureHARTCommWidget")
                {
                    RefreshEnumItems("SecondaryVariableCodeHART1");
                    RefreshEnumItems("FreqPulseOutputVariableCode1");
                    RefreshEnumItems("QuaternaryVariableCodeHART");

                    // Burst messages 0 to 7 each have three variable slots, index 0 to 2, which
                    // gives 8 × 3 = 24 items after the three variable codes above.
                    RefreshEnumItems("BurstMessageVariable0Index0");
                    RefreshEnumItems("BurstMessageVariable0Index1");
                    RefreshEnumItems("BurstMessageVariable0Index2");
                    RefreshEnumItems("BurstMessageVariable1Index0");
                    RefreshEnumItems("BurstMessageVariable1Index1");
                    RefreshEnumItems("BurstMessageVariable1Index2");
                    RefreshEnumItems("BurstMessageVariable2Index0");
                    RefreshEnumItems("BurstMessageVariable2Index1");
                    RefreshEnumItems("BurstMessageVariable2Index2");
                    RefreshEnumItems("BurstMessageVariable3Index0");
                    RefreshEnumItems("BurstMessageVariable3Index1");
                    RefreshEnumItems("BurstMessageVariable3Index2");
                    RefreshEnumItems("BurstMessageVariable4Index0");
                    RefreshEnumItems("BurstMessageVariable4Index1");
                    RefreshEnumItems("BurstMessageVariable4Index2");
                    RefreshEnumItems("BurstMessageVariable5Index0");
                    RefreshEnumItems("BurstMessageVariable5Index1");
                    RefreshEnumItems("BurstMessageVariable5Index2");
                    RefreshEnumItems("BurstMessageVariable6Index0");
                    RefreshEnumItems("BurstMessageVariable6Index1");
                    RefreshEnumItems("BurstMessageVariable6Index2");
                    RefreshEnumItems("BurstMessageVariable7Index0");
                    RefreshEnumItems("BurstMessageVariable7Index1");
                    RefreshEnumItems("BurstMessageVariable7Index2");
                }



            }
        }

        /// <summary>
        /// Reacts to device-side updates of the totalizer label items by rebuilding the same
        /// selector items that AfterSubscribe refreshes. The base handler is called first for every
        /// item, and only the label items go on to the refresh.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);




            // Seven plain totalizer labels (1 to 7) and seven labels named
            // TotalizerNInvDevicelabel (8 to 14) trigger the refresh. Any other item name is
            // ignored, and the match is exact and case-sensitive.
            if (eventArgs.Item.Name == "Totalizer1Devicelabel" ||
                eventArgs.Item.Name == "Totalizer2Devicelabel" ||
                eventArgs.Item.Name == "Totalizer3Devicelabel" ||
                eventArgs.Item.Name == "Totalizer4Devicelabel" ||
                eventArgs.Item.Name == "Totalizer5Devicelabel" ||
                eventArgs.Item.Name == "Totalizer6Devicelabel" ||
                eventArgs.Item.Name == "Totalizer7Devicelabel" ||
                eventArgs.Item.Name == "Totalizer8InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer9InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer10InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer11InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer12InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer13InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer14InvDevicelabel")
            {
                // Both Value and DeviceValue must be non-null and differ according to the !=
                // operator. If either is null, or they compare equal, nothing is refreshed.
                if (eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null && eventArgs.Item.Value != eventArgs.Item.DeviceValue)
                {

                    // Repeats the display-variables item list from AfterSubscribe. A selector
                    // added to one list must also be added to the other, or it will refresh on
                    // only one of the two paths.
                    if (_DeviceWidget.Name == "DisplayvariablesWidget")
                    {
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
                    // Repeats the HART item list from AfterSubscribe: three variable codes, then
                    // burst messages 0 to 7 with indices 0 to 2.
                    if (_DeviceWidget.Name == "ConfigureHARTCommWidget")
                    {
                        RefreshEnumItems("SecondaryVariableCodeHART1");
                        RefreshEnumItems("FreqPulseOutputVariableCode1");
                        RefreshEnumItems("QuaternaryVariableCodeHART");
                        RefreshEnumItems("BurstMessageVariable0Index0");
                        RefreshEnumItems("BurstMessageVariable0Index1");
                        RefreshEnumItems("BurstMessageVariable0Index2");
                        RefreshEnumItems("BurstMessageVariable1Index0");
                        RefreshEnumItems("BurstMessageVariable1Index1");
                        RefreshEnumItems("BurstMessageVariable1Index2");
                        RefreshEnumItems("BurstMessageVariable2Index0");
                        RefreshEnumItems("BurstMessageVariable2Index1");
                        RefreshEnumItems("BurstMessageVariable2Index2");
                        RefreshEnumItems("BurstMessageVariable3Index0");
                        RefreshEnumItems("BurstMessageVariable3Index1");
                        RefreshEnumItems("BurstMessageVariable3Index2");
                        RefreshEnumItems("BurstMessageVariable4Index0");
                        RefreshEnumItems("BurstMessageVariable4Index1");
                        RefreshEnumItems("BurstMessageVariable4Index2");
                        RefreshEnumItems("BurstMessageVariable5Index0");
                        RefreshEnumItems("BurstMessageVariable5Index1");
                        RefreshEnumItems("BurstMessageVariable5Index2");
                        RefreshEnumItems("BurstMessageVariable6Index0");
                        RefreshEnumItems("BurstMessageVariable6Index1");
                        RefreshEnumItems("BurstMessageVariable6Index2");
                        RefreshEnumItems("BurstMessageVariable7Index0");
                        RefreshEnumItems("BurstMessageVariable7Index1");
                        RefreshEnumItems("BurstMessageVariable7Index2");
                    }

                }
            }


        }
        /// <summary>
        /// Returns the localized label for a totalizer or inventory configuration item by name. For
        /// example, ConfigTotalizer3 yields the resource string for res_configtotalizer3. Any name
        /// not among the fourteen cases gives string.Empty.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            string returnValue = string.Empty;

            // If the device, its resource provider or the name is missing, the method returns
            // string.Empty before the switch, so callers get an empty string rather than null in
            // these cases.
            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                return returnValue;
            }
            // The switch matches item names exactly. ConfigTotalizer1 to 7 map to
            // res_configtotalizerN keys, and ConfigInventry1 to 7 map to res_configinventoryN
            // keys.
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;
                case "ConfigTotalizer2":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;
                case "ConfigTotalizer3":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;
                case "ConfigTotalizer4":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;
                case "ConfigTotalizer5":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;
                case "ConfigTotalizer6":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;
                case "ConfigTotalizer7":
                    returnValue = Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;
                // The item names are spelled ConfigInventry while the resource keys read
                // configinventory. Both spellings must stay exactly as written for the lookup to
                // find anything.
                case "ConfigInventry1":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case "ConfigInventry2":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case "ConfigInventry3":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case "ConfigInventry4":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case "ConfigInventry5":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case "ConfigInventry6":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case "ConfigInventry7":
                    returnValue = Device.ResourceProvider.GetString("res_configinventory7");
                    break;


                // Unknown names leave returnValue at its initial string.Empty.
                default:
                    break;
            }
            return returnValue;



        }


    }
}
