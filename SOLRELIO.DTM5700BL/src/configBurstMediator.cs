/*
 * Sets the visibility of four burst message variable controls, indexes 4 to 7, from the device's
 * BurstCommandIndex0. Initialize runs the base initialization and then issues one asynchronous
 * read of that item. The callback compares the value as text and passes the outcome to
 * ShoworHideControl.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class configBurstMediator : WidgetMediatorBase
    {
        public configBurstMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }


        public override void Initialize()
        {
            base.Initialize();
            if ((_DeviceWidget == null) || (_DeviceWidget.Device == null))
            {
                _Log.Error("configBurstMediator :: Initialize :  Verification value is Null");
                return;
            }
            //Read Only Register when Scanning is Started, It will be read Initially only.
            ItemCollection collection = new ItemCollection {
                new Item("BurstCommandIndex0")
            };
            // The read goes to the device itself rather than to the bound item, and its result is
            // handled only in the callback. Until that callback returns, the controls keep their
            // initial visibility.
            _DeviceWidget.Device.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, collection,
                (ReadResponse readResponse) =>
                {

                    // The callback re-checks the widget and its device because it can run after
                    // they are gone.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("configBurstMediator :: Initialize :  Verification value is Null");
                        return;
                    }
                    ItemValueResultCollection result = readResponse.ResultCollection;
                    if (result == null || !result.Contains("BurstCommandIndex0") || result["BurstCommandIndex0"].Value == null)
                    {
                        _Log.Error("configBurstMediator :: ReadAsync : Verification value is Null");
                        return;
                    }

                    string BurstCommandValue = result["BurstCommandIndex0"].Value.ToString();

                    if (BurstCommandValue == null)
                    {
                        _Log.Error("configBurstMediator :: Initialize : BurstCommandIndex0 Value is NULL");
                        return;
                    }
                    // "33" hides the four controls and "9" shows them; any other command leaves
                    // their visibility as it was.
                    if (BurstCommandValue == "33")
                    {
                        ShoworHideControl(false);
                    }
                    else if (BurstCommandValue == "9")
                    {
                        ShoworHideControl(true);
                    }
                });

        }

        /// <summary>
        /// ShoworHideControl
        /// </summary>
        /// <param name="condition"></param>
        private void ShoworHideControl(bool condition)
        {
            // The controls are processed in the listed order, and the first one that cannot be
            // found ends the loop, so the later controls keep their current visibility. Example:
            // if BurstMessageVariable5Index0 is missing, only variable 4 is changed.
            string[] variableControls = { "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" };
            foreach (string val in variableControls)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("configBurstMediator :: ShoworHideControl :  Verification value is Null");
                    return;
                }

                IControl control = _DeviceWidget.GetControl(val);
                if (control == null)
                {
                    _Log.Debug(String.Format("configBurstMediator :: ShoworHideControl : {0} is NULL",val));
                    return;
                }
                if (control != null)
                {
                    control.Visible = condition;
                }
            }
        }

        
    }
}
