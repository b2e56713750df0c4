/*
 * Connects the fixed discrete-output widget to a DOUnfixHelper. When a data item is added, the
 * widget resets to FixOutputTo1 = -1 and PresentOutput1 = false. A user choice of 0 or 1 is passed
 * to FixUnFixDO. If the callback reports success, it updates PresentOutput1 and clears the item's
 * hot flag. A choice of -1 puts back the previous value instead. setDOStatus is called after every
 * user change except the -1 reset, and after every device change. Closing the widget sends a final
 * FixUnFixDO call with 255.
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
    /// Mediator for the DISCRETE Output FIXED Widget
    /// </summary>
    internal class FixDiscreteMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and shared by the close, user-change and device-change
        /// handlers.
        /// </summary>
        private DOUnfixHelper _loopHelper;
        #endregion

        #region Constructor
        public FixDiscreteMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            // Built from the base class's _DeviceWidget field, not from the deviceWidget
            // parameter, so the helper works on whatever controller the base stored.
            this._loopHelper = new DOUnfixHelper(this._DeviceWidget, logger);
            this._Log = logger;
        }

        #endregion

        #region DeviceValueChanged

        /// <summary>
        /// Handle the changes to the device
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs">Event arguments</param>
        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }

            // -1 is the value UserValueChanged treats as a reset, so the widget opens in its reset
            // state with the output shown as off.
            this._DeviceWidget.SetValue("FixOutputTo1", -1);
            this._DeviceWidget.SetValue("PresentOutput1", false);
        }

        /// <summary>
        /// For unfixed, before widget was Closed
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Unfix

            this._Log.Debug("FixDiscreteMediator :: BeforeCloseWidget UNFIX ");
            // The callback ignores the result, so the widget closes whether or not the call
            // succeeds.
            this._loopHelper.FixUnFixDO(0, 255, new ResultCallback((bool callback) =>
            {
            }));
        }

        /// <summary>
        /// Handle the changes made by the user
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs">Event arguments</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }

            // Fetched before branching so that the success callbacks below can clear this item's
            // IsHot flag.
            var itemValue = this._DeviceWidget.GetItem("FixOutputTo1");

            // Each branch converts the value again. Values other than -1, 0 and 1 skip both helper
            // calls and only reach setDOStatus.
            if (Convert.ToInt32(eventArgs.Item.Value) == -1)
            {
                // reset
                itemValue.IsHot = false;
                // Writing OldValue back as the user value discards the -1 choice. The early return
                // also skips setDOStatus.
                itemValue.SetUserValue(itemValue.OldValue);
                return;
            }
            else if (Convert.ToInt32(eventArgs.Item.Value) == 0)
            {
                // FIX    
                this._loopHelper.FixUnFixDO(0, 0, new ResultCallback((bool callback) =>
                {
                    this._Log.Debug("FixDiscreteMediator :: UserValueChanged : FIX successful.");
                    // A false result leaves PresentOutput1 and IsHot unchanged, so the item stays
                    // marked as edited.
                    if (callback)
                    {
                        this._DeviceWidget.SetValue("PresentOutput1", false);
                        itemValue.IsHot = false;
                    }
                }));

            }
            else if (Convert.ToInt32(eventArgs.Item.Value) == 1)
            {
                // Set output
                this._loopHelper.FixUnFixDO(0, 1, new ResultCallback((bool callback) =>
                {
                    // The debug line runs before the result is checked, so it is logged for failed
                    // calls as well.
                    this._Log.Debug("FixDiscreteMediator :: UserValueChanged : UNFIX successful.");
                    if (callback)
                    {
                        this._DeviceWidget.SetValue("PresentOutput1", true);
                        itemValue.IsHot = false;
                    }
                }));
            }
            // Placed outside both callbacks, so it is called right after the FixUnFixDO call is
            // made, not on its completion.
            this._loopHelper.setDOStatus();
        }
        /// <summary>
        /// Handle the changes to the device
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs">Event arguments</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Unlike the other handlers, this one has no null check on the widget or device before
            // using the helper.
            this._loopHelper.setDOStatus();
        }
        #endregion
    }
}
