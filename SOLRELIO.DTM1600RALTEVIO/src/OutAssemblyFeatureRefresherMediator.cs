/*
 * Refreshes the option lists of the twelve ConfigItemOPMR items when totalizer naming items or two
 * feature items change. DeviceValueChanged appends every changed item's name to lst. Once all 28
 * totalizer device labels and user-defined names have appeared there, every later change refreshes
 * the twelve lists. Enum items add a second trigger: after CM_enable and enable_api have both been
 * seen, a change whose Value and DeviceValue differ refreshes the lists again. GetPrefixLabel maps
 * totalizer and inventory config names to resource strings.
 */
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// OutAssembly Feature Refresher
    /// </summary>
    internal class OutAssemblyFeatureRefresherMediator : WidgetMediatorBase
    {
        #region private variables
        /// <summary>
        /// Names of each item reported through DeviceValueChanged, appended every time with
        /// duplicates kept and never removed. Once a condition below first holds, it therefore
        /// stays true for the mediator's lifetime.
        /// </summary>
        private List<string> lst = new List<string>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OutAssemblyFeatureRefresherMediator"/> class and
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public OutAssemblyFeatureRefresherMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// DeviceValueChanged
        /// </summary>
        /// <param name="sender">sender Object</param>
        /// <param name="eventArgs">Event args</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Recorded before any check, so non-enum items count toward both conditions too.
            lst.Add(eventArgs.Item.Name);

            // Requires 28 names: Devicelabel and UserDefinedName for totalizers 1 to 7 and for the
            // Inv totalizers 8 to 14. Since lst only grows, once the last of them arrives this
            // block runs on every change, whichever item it is.
            if (lst.Contains("Totalizer1Devicelabel") && lst.Contains("Totalizer2Devicelabel") && lst.Contains("Totalizer3Devicelabel")
                && lst.Contains("Totalizer4Devicelabel") && lst.Contains("Totalizer5Devicelabel") && lst.Contains("Totalizer6Devicelabel")
                && lst.Contains("Totalizer7Devicelabel") && lst.Contains("Totalizer8InvDevicelabel")
                && lst.Contains("Totalizer9InvDevicelabel") && lst.Contains("Totalizer10InvDevicelabel") && lst.Contains("Totalizer11InvDevicelabel")
                && lst.Contains("Totalizer12InvDevicelabel") && lst.Contains("Totalizer13InvDevicelabel") && lst.Contains("Totalizer14InvDevicelabel")
                && lst.Contains("Totalizer1UserDefinedName") && lst.Contains("Totalizer2UserDefinedName") && lst.Contains("Totalizer3UserDefinedName")
                && lst.Contains("Totalizer4UserDefinedName") && lst.Contains("Totalizer5UserDefinedName") && lst.Contains("Totalizer6UserDefinedName")
                && lst.Contains("Totalizer7UserDefinedName") && lst.Contains("Totalizer8InvUserDefinedName")
                && lst.Contains("Totalizer9InvUserDefinedName") && lst.Contains("Totalizer10InvUserDefinedName") && lst.Contains("Totalizer11InvUserDefinedName")
                && lst.Contains("Totalizer12InvUserDefinedName") && lst.Contains("Totalizer13InvUserDefinedName") && lst.Contains("Totalizer14InvUserDefinedName"))
            {
                RefreshEnumItems("ConfigItemOPMR1");
                RefreshEnumItems("ConfigItemOPMR2");
                RefreshEnumItems("ConfigItemOPMR3");
                RefreshEnumItems("ConfigItemOPMR4");
                RefreshEnumItems("ConfigItemOPMR5");
                RefreshEnumItems("ConfigItemOPMR6");
                RefreshEnumItems("ConfigItemOPMR7");
                RefreshEnumItems("ConfigItemOPMR8");
                RefreshEnumItems("ConfigItemOPMR9");
                RefreshEnumItems("ConfigItemOPMR10");
                RefreshEnumItems("ConfigItemOPMR11");
                RefreshEnumItems("ConfigItemOPMR12");
            }


            // Everything below applies only to EnumDataItem changes; the totalizer block above has
            // already run for any item type.
            if (!(eventArgs.Item is EnumDataItem))
            {
                _Log.Error("FeatureRefresherItem :: DeviceValueChanged : verification value is NULL ");
                return;
            }

            // Example: with CM_enable and enable_api both in lst, an enum change with non-null
            // Value and DeviceValue that passes the != test refreshes the twelve lists again, even
            // if the block above already did so for this same event.
            if (lst.Contains("CM_enable") && lst.Contains("enable_api") && eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null && eventArgs.Item.Value != eventArgs.Item.DeviceValue)
            {
                RefreshEnumItems("ConfigItemOPMR1");
                RefreshEnumItems("ConfigItemOPMR2");
                RefreshEnumItems("ConfigItemOPMR3");
                RefreshEnumItems("ConfigItemOPMR4");
                RefreshEnumItems("ConfigItemOPMR5");
                RefreshEnumItems("ConfigItemOPMR6");
                RefreshEnumItems("ConfigItemOPMR7");
                RefreshEnumItems("ConfigItemOPMR8");
                RefreshEnumItems("ConfigItemOPMR9");
                RefreshEnumItems("ConfigItemOPMR10");
                RefreshEnumItems("ConfigItemOPMR11");
                RefreshEnumItems("ConfigItemOPMR12");
            }
        }

        /// <summary>
        /// Maps ConfigTotalizer1 to 7 and ConfigInventry1 to 7 onto resource strings; other names,
        /// an empty name, or a missing Device or ResourceProvider give the empty string.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            var str = string.Empty;

            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                return str;
            }
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    str = Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;

                case "ConfigTotalizer2":
                    str = Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;

                case "ConfigTotalizer3":
                    str = Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;

                case "ConfigTotalizer4":
                    str = Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;

                case "ConfigTotalizer5":
                    str = Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;

                case "ConfigTotalizer6":
                    str = Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;

                case "ConfigTotalizer7":
                    str = Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;

                case "ConfigInventry1":
                    str = Device.ResourceProvider.GetString("res_configinventory1");
                    break;

                case "ConfigInventry2":
                    str = Device.ResourceProvider.GetString("res_configinventory2");
                    break;

                case "ConfigInventry3":
                    str = Device.ResourceProvider.GetString("res_configinventory3");
                    break;

                case "ConfigInventry4":
                    str = Device.ResourceProvider.GetString("res_configinventory4");
                    break;

                case "ConfigInventry5":
                    str = Device.ResourceProvider.GetString("res_configinventory5");
                    break;

                case "ConfigInventry6":
                    str = Device.ResourceProvider.GetString("res_configinventory6");
                    break;

                case "ConfigInventry7":
                    str = Device.ResourceProvider.GetString("res_configinventory7");
                    break;

            }
            return str;
        }


    }
}
