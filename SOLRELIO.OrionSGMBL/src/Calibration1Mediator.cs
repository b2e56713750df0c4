/*
 * Ties the enabled state of four gas medium limit set items to the device's CalibrationType value.
 * The base class delivers device value changes to DeviceValueChanged. Once the widget exists, that
 * method asks the device for CalibrationType through an asynchronous read and acts on the answer
 * in the read callback. A value of 2 disables the four items, and any other readable value enables
 * all four together.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;


    #endregion
    #region HouseKeeping Methods
    internal class Calibration1Mediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public Calibration1Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Stores the logger in _Log, which the read callback uses to report a CalibrationType
            // it could not get.
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Without a widget there is nothing to read from or to enable, so only the base
            // handling runs.
            if (_DeviceWidget is null)
            {
                return;
            }
            ItemCollection tempCollection = new ItemCollection();
            tempCollection.Add(new Item("CalibrationType"));
            // Any device value change triggers this one-item read, not just a change to
            // CalibrationType. The delegate runs when the response arrives, which is why the
            // widget is checked again inside it.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), tempCollection, delegate (ReadResponse readResponse)
            {
                //if response message is null then last select condition needs to be considered for enabling or disabling items.
                if (_DeviceWidget is null || readResponse is null || readResponse.ResultCollection is null)
                {
                    return;
                }

                // A result that lacks CalibrationType, or holds a null value for it, logs an error
                // and leaves the four items in their last state.
                if (readResponse.ResultCollection.Contains("CalibrationType") && readResponse.ResultCollection["CalibrationType"].Value is not null)
                {
                    // The value is converted to a 16-bit integer, so a stored 2 and a stored "2"
                    // both take the disable branch.
                    if (Convert.ToInt16(readResponse.ResultCollection["CalibrationType"].Value) == 2)
                    {
                        _DeviceWidget.DisableItems("GasMediumLimitSet1", "GasMediumLimitSet2", "GasMediumLimitSet3", "GasMediumLimitSet4");
                    }
                    else
                    {
                        _DeviceWidget.EnableItems("GasMediumLimitSet1", "GasMediumLimitSet2", "GasMediumLimitSet3", "GasMediumLimitSet4");
                    }
                }
                else
                {
                    // This could mean a device communication issue OR the Item Does Not Exist on Device
                    _Log.Error("CalibrationTypeMediator :: Failed to get Calibration Type Value");
                    return;
                }
            });
        }

        #endregion
    }
}
