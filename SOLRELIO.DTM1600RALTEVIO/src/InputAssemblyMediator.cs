/*
 * Shows one, two or all three of the Small, Medium and Large layouts, according to the
 * InputAssemblyType item. When a data item is added, InputAssemblyType is set to 1 and only Small
 * is shown. When the user changes a value, InputAssemblyType's user value is copied into its
 * device value, its hot state is cleared, and the layouts are reset to match.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;

    public class InputAssemblyMediator : WidgetMediatorBase
    {
        #region Constructors

        public InputAssemblyMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #endregion Constructors

        IWidgetController Controller;

        #region Methods
        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            // The item is forced to 1 here, and EnableDisableValue is then called with its default
            // of 1, so the visible layouts agree with the value just set.
            _DeviceWidget.GetItem("InputAssemblyType").SetValue(1);
            EnableDisableValue();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The item is read by fixed name, whatever item raised the event.
            DataItem item = _DeviceWidget.GetItem("InputAssemblyType");
            item.SetDeviceValue(new ItemValueResult() { Name = item.Name, Value = item.UserValue });
            _DeviceWidget.ClearHotItem(item.Name);
            // Converts the user value with Convert.ToInt32, so a value of 2 shows Small and
            // Medium.
            EnableDisableValue(Convert.ToInt32(item.UserValue));
        }

        public void EnableDisableValue(int InputAssemblyValue = 1)
        {
            // All three layouts are hidden first, so each case shows exactly its own set; any
            // value other than 1, 2 or 3 leaves all three hidden.
            _DeviceWidget.HideLayout("Small");
            _DeviceWidget.HideLayout("Medium");
            _DeviceWidget.HideLayout("Large");
            switch (InputAssemblyValue)
            {
                case 1:
                    _DeviceWidget.ShowLayout("Small");
                    break;
                case 2:
                    _DeviceWidget.ShowLayout("Small");
                    _DeviceWidget.ShowLayout("Medium");
                    break;
                case 3:
                    _DeviceWidget.ShowLayout("Small");
                    _DeviceWidget.ShowLayout("Medium");
                    _DeviceWidget.ShowLayout("Large");
                    break;
                default:
                    break;
            }
           
        }

        #endregion Methods

    }
}
