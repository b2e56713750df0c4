/*
 * Shows the special time-zone control only while the widget's TimeZone item holds the value 33,
 * re-checking after every device or user value change. Both overrides run their base handling
 * first and then call ShowHideTimeZone, which reads whatever value the item holds at that moment.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class RealTimeClockMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public RealTimeClockMediator(string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)           
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            ShowHideTimeZone();
        }

        /// <summary>
        /// A missing widget, TimeZone item or control logs an error and returns, leaving visibility
        /// as it was.
        /// </summary>
        private void ShowHideTimeZone()
        {
            if (_DeviceWidget == null)
            {
                _Log.Error(GetType().Name + " :: ShowHideTimeZone : DeviceWidget is Null");
                return;
            }

            DataItem itemTimeZone = _DeviceWidget.GetItem("TimeZone");

            if (itemTimeZone == null)
            {
                _Log.Error(GetType().Name + " :: ShowHideTimeZone : DataItem is NULL ");
                return;
            }

            IControl timeZone = _DeviceWidget.GetControl("special_time_zone");

            if (timeZone == null)
            {
                _Log.Error(GetType().Name + " :: ShowHideTimeZone : special_time_zone Value is NULL ");
                return;
            }

            // The comparison uses the value's string form, so an integer 33 and the string "33"
            // both show the control. A null value leaves visibility unchanged rather than hiding
            // it.
            if(itemTimeZone.Value != null)
            timeZone.Visible = itemTimeZone.Value.ToString() == "33" ? true : false;
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            ShowHideTimeZone();
        }
    }
}
