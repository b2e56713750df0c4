/*
 * When the widget initializes, reads BurstCommandIndex0 asynchronously at priority 1 within the
 * widget's session. The result sets the visibility of the BurstMessageVariable4Index0 to
 * BurstMessageVariable7Index0 controls: "33" hides them, "9" shows them, and any other value
 * leaves them as they are. The visibility is set once, when the read completes, not on later
 * changes.
 */
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using System.Windows;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.OrionGDMBL
{
    internal class configBurstMediator : WidgetMediatorBase, IWidgetMediator
    {
        public configBurstMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }

        public override void Initialize()
        {
            base.Initialize();
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            ItemCollection collection = new ItemCollection();
            collection.Add(new Item("BurstCommandIndex0"));

            OperationContext context = new OperationContext()
            {
                Priority = 1,
                SessionID = _DeviceWidget.SessionID
            };
            _DeviceWidget.Device.ReadAsync(context, collection, (readResponse) =>
                {

                    // The callback runs after Initialize has returned, so the widget and the
                    // response are checked again here.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;
                    // The value is turned into a string so it can be compared with "33" and "9".
                    string burstCommand = readResponse.ResultCollection["BurstCommandIndex0"].Value.ToString();
                    if (burstCommand == "33")
                    {
                        this.ShoworHideControl(false);
                    }
                    else if (burstCommand == "9")
                    {
                        this.ShoworHideControl(true);
                    }
                }
            );

        }

        /// <summary>
        /// Sets Visible directly on each of the four controls. A control that is not found is
        /// logged and skipped, and the loop stops early if the widget or its device is gone.
        /// </summary>
        private void ShoworHideControl(bool condition)
        {
            string[] names = new string[] { "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" };
            foreach (string unit in names)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    return;


                IControl control = _DeviceWidget.GetControl(unit);
                if (control == null)
                {
                    _Log.Debug("configBurstMediator :: ShoworHideControl : " + unit + " is NULL");
                }
                if (control != null)
                {
                    control.Visible = condition;
                }
            }
        }
    }
}
