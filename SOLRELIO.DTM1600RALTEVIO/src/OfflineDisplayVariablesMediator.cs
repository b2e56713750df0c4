using System;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using NLog;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// MediatorClass for OfflineDisplayVariablesWidget
    /// </summary>   
    internal class OfflineDisplayVariablesMediator : WidgetMediatorBase
    {
        #region constructor

        #region public OfflineDisplayVariablesMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
    
        /// <summary>
        /// This is the constructor for OfflineDisplayVariablesMediator class. The widget data configuration should be passed as a required parameter to constructor.
        /// </summary>
        /// <param name="name">It stores the name of the control class set as Mediator's name properties</param>
        /// <param name="dataConfiguration">It is an argument which set datacofiguration from IWidgetController.</param>
        /// <param name="widgetDefinition">It is an argument which set widgetDefinition.</param>
        /// <param name="logger">It is an argument which set NLog Logger Instance.</param>
        public OfflineDisplayVariablesMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion

        #endregion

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
            base.AfterSubscribe(sender, eventArgs);
            // In offline mode every subscription refreshes all fifteen display variables at once,
            // with no wait for totalizer names as the online mediator has. PV screen slots are not
            // included here.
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
            
        }
        #endregion

        #region private void RefreshEnumItems(string displayVariable)

        /// <summary>
        /// This method is used to refresh the Enum Item.
        /// </summary>
        /// <param name="displayVariable">displayVariable</param>
        private void RefreshEnumItems(string displayVariable)
        {
            // Checked on every call, so each of the fifteen calls in AfterSubscribe logs once when
            // the widget or device is missing.
            if ((_DeviceWidget == null) || (_DeviceWidget.Device == null))
            {
                _Log.Error("DisplayvariablesMediator :: DeviceValueChanged : _DeviceWidget or Device is Null.");
                return;
            }
            // Items that are not EnumDataItem, or are missing from the widget, are skipped with no
            // log entry.
            EnumDataItem selectedItem = _DeviceWidget.GetItem(displayVariable) as EnumDataItem;

            if (selectedItem != null)
            {
                selectedItem.RefreshEnumItems();
            }
        }
        #endregion
    }
}
