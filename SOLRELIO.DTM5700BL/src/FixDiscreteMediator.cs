/*
 * Mediates a widget that fixes one of three discrete outputs, chosen by the widget's name.
 * FixDiscreteOutput1Widget, 2 or 3 maps to output index 0, 1 or 2, to the item FixOutputTo1, 2 or
 * 3, to PresentOutput1, 2 or 3, and to one status register item. Each added item is seeded with -1
 * and the present output is cleared. User choices of 0 or 1 go through the shared DOUnfixHelper,
 * whose callback updates the present output on success. Closing the widget passes 255 for its
 * output through the same helper, and subscribing requests the status item again.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class FixDiscreteMediator : WidgetMediatorBase
    {
        /// <summary>
        /// One helper per mediator, built from _DeviceWidget after the base constructor has run,
        /// carries out every fix, unfix and status request.
        /// </summary>
        private DOUnfixHelper _loopHelper;
        public FixDiscreteMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            _loopHelper = new DOUnfixHelper(_DeviceWidget, logger);
            _Log = logger;
        }

        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            if (_DeviceWidget==null || _DeviceWidget.Device==null || eventArgs==null || eventArgs.Item==null || eventArgs.Item.Name==null)
            {
                _Log.Debug("FixDiscreteMediator :: DataItemAdded :verification value is NULL");
                return;
            }
            // -1 marks the item as not yet chosen, and FixedOutput1Value treats a later -1 as a
            // request to restore the old value. The matching PresentOutput item is set to false.
            _DeviceWidget.SetValue(eventArgs.Item.Name, -1);
            SetPresentOutputValue(_DeviceWidget.Name, false);
        }

        private void SetPresentOutputValue(string widgetName,bool value)
        {
            // The target item follows the widget's own name; a widget with any other name sets
            // nothing.
            switch (_DeviceWidget.Name)
            {
                case "FixDiscreteOutput1Widget":
                    {
                        _DeviceWidget.SetValue("PresentOutput1", value);
                        break;
                    }
                case "FixDiscreteOutput2Widget":
                    {
                        _DeviceWidget.SetValue("PresentOutput2", value);
                        break;
                    }
                case "FixDiscreteOutput3Widget":
                    {
                        _DeviceWidget.SetValue("PresentOutput3", value);
                       break;
                    }
            }
        }

        //During Closing of Window FixOutputTo1, FixOutputTo2, FixOutputTo3 are made to UnFix
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            switch (_DeviceWidget.Name)
            {
                case "FixDiscreteOutput1Widget":
                    {
                        // The callback ignores its result, so nothing on the widget changes after
                        // closing, whatever the helper reports.
                        _loopHelper.FixUnFixDO("FixOutputTo1", 0, 255, (bool callback) => { return; });
                        break;
                    }
                case "FixDiscreteOutput2Widget":
                    {
                        _loopHelper.FixUnFixDO("FixOutputTo2", 1, 255, (bool callback) => { return; });
                        break;
                    }
                case "FixDiscreteOutput3Widget":
                    {
                         _loopHelper.FixUnFixDO("FixOutputTo3", 2, 255, (bool callback) => { return; });
                       
                        break;
                    }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (_DeviceWidget==null||_DeviceWidget.Device==null)
            {
                _Log.Debug("FixDiscreteMediator :: UserValueChanged :verification value is NULL");
                return;
            }
            FixedOutput1Value(eventArgs.Item);
        }

        /// <summary>
        /// used to fix the value when FixOutput to is Enabled
        /// </summary>
        /// <param name="dataItem"></param>
        private void FixedOutput1Value(DataItem dataItem)
        {
            DataItem item = (_DeviceWidget).GetItem(dataItem.Name);
            // Choosing -1 again, the seeded value, is undone: the item stops being hot, gets its
            // previous value back, and no device request is made.
            if (Convert.ToInt32(dataItem.Value) == -1)
            {
                item.IsHot = false;
                item.SetUserValue(item.OldValue);
                return;
            }
            // Each item name maps to its output index and its status register item; names that
            // match none of the three are ignored.
            if (dataItem.Name == "FixOutputTo1")
            {
                SetDOValue(dataItem, 0);
                _loopHelper.setDOStatus("Register5588Bit6");
                return;
            }
            if (dataItem.Name == "FixOutputTo2")
            {
                SetDOValue(dataItem, 1);
                _loopHelper.setDOStatus("Register5588Bit7");
                return;
            }
            if (dataItem.Name == "FixOutputTo3")
            {
                SetDOValue(dataItem, 2);
                _loopHelper.setDOStatus("Register5589Bit1");
                return;
            }
        }
        /// <summary>
        /// To Fix Or Unfix the value based on inputvalue
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="DOValue"></param>
        private void SetDOValue(DataItem dataItem, int DOValue)
        {
            // Only the values 0 and 1 reach the helper, each passed as the fix value; any other
            // value does nothing. Example: setting FixOutputTo2 to 1 calls FixUnFixDO with index 1
            // and value 1. On success PresentOutput2 becomes true and the item stops being hot; on
            // failure both stay as they were.
            if (Convert.ToInt32(dataItem.Value) == 0)
            {
                _loopHelper.FixUnFixDO(dataItem.Name, DOValue, 0, (bool callback) =>
                {
                    if (callback)
                    {
                        SetPresentOutputValue(_DeviceWidget.Name, false);
                        dataItem.IsHot=false;
                    }
                    return;
                });
                return;
            }
            if (Convert.ToInt32(dataItem.Value) == 1)
            {
                _loopHelper.FixUnFixDO(dataItem.Name, DOValue, 1, (bool callback) =>
                {
                    if (callback)
                    {
                        SetPresentOutputValue(_DeviceWidget.Name, true);
                        dataItem.IsHot=false;
                    }
                    return;
                });
                return;
            }
        }

        /// <summary>
        /// this subscribe is used to display the value of 
        /// register
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // After subscription, the status register item for this widget's output is requested,
            // the same item used after a user fix.
            switch (_DeviceWidget.Name)
            {
                case "FixDiscreteOutput1Widget":
                    {
                        _loopHelper.setDOStatus("Register5588Bit6");
                        break;
                    }
                case "FixDiscreteOutput2Widget":
                    {
                        _loopHelper.setDOStatus("Register5588Bit7");
                        break;
                    }
                case "FixDiscreteOutput3Widget":
                    {
                        _loopHelper.setDOStatus("Register5589Bit1");
                        break;
                    }
            }
        }
    }
}
