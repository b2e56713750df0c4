/*
 * Sets the visibility of the burst message variable controls 4 to 7 once, when the widget
 * initializes. After base initialization it starts a read of the burst command item. In the
 * callback, "33" hides the four controls, "9" shows them, and any other value leaves them as they
 * are. Later changes to the command are not tracked here.
 */
using System.Collections.Generic;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    class configBurstMediator : WidgetMediatorBase
    {
        public configBurstMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void Initialize()
        {
            base.Initialize();
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("BurstCommandIndex0"));

            _DeviceWidget.Device.ReadAsync(new OperationContext {  Priority = 1, SessionID = _DeviceWidget.SessionID }, 
                items, delegate(ReadResponse readResponse)
                {
                    // The callback runs after the read completes, so the widget and device are
                    // checked again, and a null response is ignored.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        return;
                    }
                    // The string form of the read value decides; for example "9" leads to
                    // ShoworHideControl(true).
                    string bcIndex = readResponse.ResultCollection["BurstCommandIndex0"].Value.ToString();
                    if (bcIndex == "33")
                    {
                        ShoworHideControl(false);
                    }
                    else if (bcIndex == "9")
                    {
                        ShoworHideControl(true);
                    }
                });
        }

        /// <summary>
        /// Gives the same visibility to each of the four named controls. A missing control is
        /// logged and skipped, and the loop stops if the widget or device becomes null partway
        /// through.
        /// </summary>
        private void ShoworHideControl(bool condition)
        {
            List<string> bursttext_arr = new List<string>();
            bursttext_arr.Add("BurstMessageVariable4Index0");
            bursttext_arr.Add("BurstMessageVariable5Index0");
            bursttext_arr.Add("BurstMessageVariable6Index0");
            bursttext_arr.Add("BurstMessageVariable7Index0");

            foreach (string i in bursttext_arr)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }
                IControl control = _DeviceWidget.GetControl(i);
                if (control == null)
                {
                    _Log.Debug("configBurstMediator :: ShoworHideControl : " + i + " is NULL");
                }
                if(control != null)
                control.Visible = condition;
            }
        }
    }
}
