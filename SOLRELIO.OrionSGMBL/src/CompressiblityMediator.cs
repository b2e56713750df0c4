/*
 * Switches the compressibility page between a calculated mode and a user-defined mode, driven by
 * the EnableCompressibilityCalculation item. When calculation is off, the calculation-type control
 * is disabled, the base and user-defined compressibility controls are enabled,
 * UserDefinedCompressibility is shown and DEN_Compressibility is hidden; when it is on, all of
 * this is reversed. The subscription result and device value changes apply both the enabled state
 * and visibility, while user edits change only the enabled state.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// CompressiblityMediator Class inherits WidgetMediatorBase
    /// </summary>
    class CompressiblityMediator : WidgetMediatorBase
    {
        /// <summary>
        /// CompressiblityMediator
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public CompressiblityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        ///// <summary>
        ///// overridden DeviceValueChanged method
        ///// </summary>
        ///// <param name="sender"></param>
        ///// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The flag is read from the device on every device value change, whichever item
            // changed, so the page is re-synchronised each time.
            if (!Device.ReadValue<bool>("EnableCompressibilityCalculation"))
            {
                EnableorDisableItems(false);
                EnableorDisableCompressibilityParameters(true);
                _DeviceWidget.ShowItem("UserDefinedCompressibility");
                _DeviceWidget.HideItem("DEN_Compressibility");
            }
            else
            {
                EnableorDisableItems(true);
                EnableorDisableCompressibilityParameters(false);
                _DeviceWidget.HideItem("UserDefinedCompressibility");
                _DeviceWidget.ShowItem("DEN_Compressibility");
            }
        }

        ///// <summary>
        ///// overriden method UserValueChanged
        ///// </summary>
        ///// <param name="sender"></param>
        ///// <param name="eventArgs"></param>

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "EnableCompressibilityCalculation")
            {
                // Only the enabled state is toggled here; the shown and hidden items change later,
                // through DeviceValueChanged or AfterSubscribe.
                if (!Convert.ToBoolean(eventArgs.Item.Value))
                {
                    EnableorDisableItems(false);
                    EnableorDisableCompressibilityParameters(true);
                }
                else
                {
                    EnableorDisableItems(true);
                    EnableorDisableCompressibilityParameters(false);
                }
            }
        }

        ///// <summary>
        ///// overriden method AfterSubscribe
        ///// </summary>
        ///// <param name="sender"></param>
        ///// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs.Response != null)
            {
                if (eventArgs.Response.ResultCollection != null)
                {
                    // The subscription event is cast to ResultValueItemsEventArgs; if the cast
                    // fails, or the flag is absent or null in the results, the page is left
                    // unchanged.
                    ResultValueItemsEventArgs resultEventargs = eventArgs as ResultValueItemsEventArgs;
                    if (resultEventargs != null && resultEventargs.Response != null && resultEventargs.Response.ResultCollection != null)
                    {
                        ItemValueResultCollection items = resultEventargs.Response.ResultCollection;
                        if (items.Contains("EnableCompressibilityCalculation"))
                        {
                            if (items["EnableCompressibilityCalculation"].Value != null)
                            {
                                if (!Convert.ToBoolean(items["EnableCompressibilityCalculation"].Value))
                                {
                                    EnableorDisableItems(false);
                                    EnableorDisableCompressibilityParameters(true);
                                    _DeviceWidget.ShowItem("UserDefinedCompressibility");
                                    _DeviceWidget.HideItem("DEN_Compressibility");
                                }
                                else
                                {
                                    EnableorDisableItems(true);
                                    EnableorDisableCompressibilityParameters(false);
                                    _DeviceWidget.HideItem("UserDefinedCompressibility");
                                    _DeviceWidget.ShowItem("DEN_Compressibility");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Enabled on both DEN_BaseCompressibility and UserDefinedCompressibility to the given
        /// condition, so true makes them editable.
        /// </summary>
        private void EnableorDisableCompressibilityParameters(bool condition)
        {
            string[] itemList = new string[] { "DEN_BaseCompressibility", "UserDefinedCompressibility" };
            foreach (var item in itemList)
            {
                IControl controlItem = _DeviceWidget.GetControl(item);
                // A missing control is logged and the method returns at once, so any controls
                // later in the list are left unchanged.
                if (controlItem == null)
                {
                    _Log.Error("CompressiblityMediator :: Error to load " + item);
                    return;
                }
                if (controlItem != null)
                {
                    controlItem.Enabled = condition;
                }
            }
        }

        /// <summary>
        /// Sets Enabled on the DEN_GasCompressibilityCalcType control; it is called with the
        /// opposite condition to EnableorDisableCompressibilityParameters.
        /// </summary>
        private void EnableorDisableItems(bool condition)
        {
            string[] itemList = new string[] { "DEN_GasCompressibilityCalcType" };

            foreach (var item in itemList)
            {
                IControl controlItem = _DeviceWidget.GetControl(item);
                if (controlItem == null)
                {
                    _Log.Error("CompressiblityMediator :: Error to load " + item);
                    return;
                }

                if (controlItem != null)
                {
                    controlItem.Enabled = condition;
                }
            }
        }




    }
}
