/*
 * Shows whether the secondary mA output is fixed, using a TrimHelper. When the subscription
 * starts, SetOutputTo is set to 0. Each device value change triggers an asynchronous read of
 * 3_SecondaryMaOutputFixed, and the boolean result is shown on the control of the same name as
 * "True" or "False". Closing the widget calls FixUnfixSecondaryMA with 0 and ignores the result.
 */
namespace SOLRELIO.DTMOrion
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Mediator for the Secondary MA FIXED Widget
    /// </summary>
    internal class FixMilliamp2Mediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created from the constructor's deviceWidget argument; only BeforeCloseWidget uses it.
        /// </summary>
        private TrimHelper _TrimHelper;
        #endregion

        #region Constructor
        public FixMilliamp2Mediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            this._TrimHelper = new TrimHelper(deviceWidget, logger);
            this._Log = logger;
        }

        #endregion

        #region InitializeSubscription

        /// <summary>
        /// Initialize the subscription and preset the output value
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }

            // Skipped when there is no widget or device, since the guard above returns first.
            this._DeviceWidget.SetValue("SetOutputTo", 0);
        }

        #endregion

        #region DeviceValueChanged

        /// <summary>
        /// Handle the changes to the device
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs">Event arguments</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // This guard comes before the base call, so without a device the base handler does not
            // run either.
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }

            base.DeviceValueChanged(sender, eventArgs);

            // Looked up before the read starts. The as-cast gives null when the control is not an
            // IStatusControl.
            IStatusControl statusControl = this._DeviceWidget.GetControl("3_SecondaryMaOutputFixed") as IStatusControl;
            ItemCollection itemcollection = new ItemCollection();
            itemcollection.Add(new Item("3_SecondaryMaOutputFixed"));

            // One read is issued per device change, each with its own new OperationContext.
            this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemcollection, (readResponse) =>
            {
                // Checked again inside the callback because the widget or device may have gone
                // away while the read was pending.
                if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
                {
                    return;
                }

                // The status is only updated when the read succeeded and returned a non-null value
                // for this item; otherwise the control keeps its previous status.
                if (readResponse != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection["3_SecondaryMaOutputFixed"].Value != null)
                {
                    // Convert.ToBoolean turns the raw value into true or false. For example, a
                    // numeric 0 gives false and any other number gives true.
                    bool changeStatus = Convert.ToBoolean(readResponse.ResultCollection["3_SecondaryMaOutputFixed"].Value);
                    if (!changeStatus)
                    {
                        this._Log.Debug("FixMilliamp2Mediator :: DeviceValueChanged : Setting the Loop Current Status to " + changeStatus);
                        statusControl.SetStatus("False");
                    }
                    else
                    {
                        this._Log.Debug("FixMilliamp2Mediator :: DeviceValueChanged : Setting the Loop Current Status to " + changeStatus);
                        statusControl.SetStatus("True");
                    }
                }
            });
        }
        #endregion

        #region BeforeCloseWidget
        /// <summary>
        /// For unfixed, before widget was Closed
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Unfix

            this._Log.Debug("FixMilliamp2Mediator :: BeforeCloseWidget UNFIX ");
            // The empty callback means the unfix result is neither logged nor acted on before the
            // widget closes.
            this._TrimHelper.FixUnfixSecondaryMA(0, new ResultCallback((bool result) =>
            {
            }));
        }
        #endregion

    }
}
