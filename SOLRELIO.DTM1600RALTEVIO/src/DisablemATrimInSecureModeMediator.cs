namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Class for disabling the mA trim in secure mode
    /// </summary>
    internal class DisablemATrimInSecureModeMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>Initializes a new instance of the DisablemATrimInSecureModeMediator class</summary>
        /// <param name="name">name of the service</param>
        /// <param name="dataConfiguration">object implementing Widget controller</param>
        /// <param name="widgetDefinition">Widget definition information</param>
        /// <param name="logger">logger</param>
        public DisablemATrimInSecureModeMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called after subscribing to the structures in the widget
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A SubscriptionEvent object that provides information about the event.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Unlike the other handlers, this one does not call base.AfterSubscribe and does not
            // null-check _DeviceWidget.
            DataItem writeProtectData = this._DeviceWidget.GetItem("byWriteProtectCode");

            if (writeProtectData == null || writeProtectData.Value == null)
            {
                _Log.Error("DisablemATrimInSecureModeMediator :: AfterSubscribe : writeProtect or writeProtect value is Null");
                return;
            }

            // Write protect "1" disables mA output 3 trimming. Any other value enables it, and a
            // missing value leaves the control unchanged.
            if (writeProtectData.Value.ToString() == "1")
            {
                this.EnableOrDisableControl(false);
            }
            else
            {
                this.EnableOrDisableControl(true);
            }
        }

        /// <summary>
        /// Method to perform Enable/Disable of a control
        /// </summary>
        /// <param name="value">Value of the control to enable or to disable</param>
        private void EnableOrDisableControl(bool value)
        {
            IControl trimmControl = this._DeviceWidget.GetControl("TrimmAOutput3");

            if (trimmControl == null)
            {
                _Log.Error("DisablemATrimInSecureModeMediator :: EnableOrDisableControl : Verification value is NULL");
                return;
            }

            trimmControl.Enabled = value;
        }
    }
}
