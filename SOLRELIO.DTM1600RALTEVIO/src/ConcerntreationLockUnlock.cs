/*
 * Enables or disables a widget's curve-editing controls from the device's EnableLockedEDCurves
 * flag, and copies the active calculation curve into the widget. When subscription starts, an
 * asynchronous read of the flag disables eight controls if the flag equals 1. Later device or user
 * changes to the flag re-run a check against the widget's current item value. Each time a data
 * item is added, ActiveCalculationCurve is read from the device and written into the widget when
 * that item is an enumeration. The read callbacks run after the call returns, so each one
 * re-checks the widget before using it.
 */
using NLog;
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class ConcerntreationLockUnlock : WidgetMediatorBase
    {
        public ConcerntreationLockUnlock(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only the lock flag triggers a re-check; the null guards let events with no item or
            // name pass without effect.
            if (eventArgs != null &&
              eventArgs.Item != null && 
              eventArgs.Item.Name != null &&
              eventArgs.Item.Name == "EnableLockedEDCurves" 
         )
            {
                EnableDisableControls();

            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // A user edit to the flag in the widget updates the controls the same way a device
            // change does.
            if (eventArgs != null &&
              eventArgs.Item != null && 
              eventArgs.Item.Name != null &&
              eventArgs.Item.Name == "EnableLockedEDCurves" 
         )
            {
                EnableDisableControls();

            }
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Runs after the base setup, so the starting state comes from a device read of the
            // flag.
            EnableOrDisableControls();
        }

        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);         
            // Runs for every added item, so the curve read can be issued more than once. It does
            // nothing until ActiveCalculationCurve exists as an EnumDataItem.
            SetActiveCurveEnumItem();           
        }

        private void SetActiveCurveEnumItem()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            // A missing item, or an item of any other type, skips the read entirely.
            if (_DeviceWidget.GetItem("ActiveCalculationCurve") is EnumDataItem)
            {
                ItemCollection lItemCollection = new ItemCollection();
                lItemCollection.Add(new SOLRELIO.Data.Item("ActiveCalculationCurve"));

                // The callback re-checks Device, the response and _DeviceWidget before copying the
                // returned value into the widget. A result without ActiveCalculationCurve is
                // ignored.
                Device.ReadAsync(new OperationContext(), lItemCollection,
                    delegate(ReadResponse readResponse)
                    {
                        if (Device != null && readResponse != null && 
                            readResponse.ResultCollection != null && _DeviceWidget != null)
                        {
                            if (_DeviceWidget != null && readResponse.ResultCollection.Contains("ActiveCalculationCurve"))
                            {
                                _DeviceWidget.SetValue("ActiveCalculationCurve",
                                    readResponse.ResultCollection["ActiveCalculationCurve"].Value);
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Works from the widget's current item value. A value of 1 disables CURVENAME and
        /// EnhancedDensityMode. Any other value enables both and re-enables the seven related
        /// controls. A missing item or null value changes nothing.
        /// </summary>
        private void EnableDisableControls()
        {
            DataItem item = _DeviceWidget.GetItem("EnableLockedEDCurves");
            if (item != null && item.Value != null)
            {
                // Convert.ToInt16 throws if the value cannot be converted to a 16-bit integer.
                if (Convert.ToInt16(item.Value) == 1)
                {
                    _DeviceWidget.DisableItem("CURVENAME");
                    _DeviceWidget.DisableItem("EnhancedDensityMode");
                }
                else
                {
                    _DeviceWidget.EnableItem("CURVENAME");
                    _DeviceWidget.EnableItem("EnhancedDensityMode");
                    foreach (string controlName in new[] { "REF_TEMP", "WATERREFTEMP", "WATERREFDENS", "CONCUNITCODE", "CONCUNITSTRING", "EXTRAPALARMLIMIT", "EnterMatrixData" })
                    {
                        _DeviceWidget.EnableControl(_DeviceWidget.GetControl(controlName));
                    }
                }
            }
        }
        /// <summary>
        /// Reads the flag from the device with priority 1. Only a good status together with a value
        /// of 1 disables the controls; any other outcome leaves all of them as they are.
        /// </summary>
        private void EnableOrDisableControls()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            SOLRELIO.Data.ItemCollection lItemCollection = new SOLRELIO.Data.ItemCollection();
            lItemCollection.Add(new SOLRELIO.Data.Item("EnableLockedEDCurves"));
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 1 }, lItemCollection,
               delegate(ReadResponse readResponse)
               {             
                   if (_DeviceWidget == null || _DeviceWidget.Device == null)
                   {
                       return;
                   }
                   if (readResponse != null && readResponse.ResultCollection != null &&
                       StatusCode.IsGood(readResponse.Status))
                   {
                       if (readResponse.ResultCollection.Contains("EnableLockedEDCurves"))
                       {
                           object val = readResponse.ResultCollection["EnableLockedEDCurves"].Value;

                           // The value is compared as a double, so a numeric value of 1 matches
                           // whatever its numeric type.
                           if (_DeviceWidget != null && val != null && Convert.ToDouble(val) == 1)
                           {
                               IControl refTempControl = _DeviceWidget.GetControl("REF_TEMP");
                               IControl waterRefTempControl = _DeviceWidget.GetControl("WATERREFTEMP");
                               IControl waterRefDensControl = _DeviceWidget.GetControl("WATERREFDENS");
                               IControl concUnitCodeControl = _DeviceWidget.GetControl("CONCUNITCODE");
                               IControl concUnitStringControl = _DeviceWidget.GetControl("CONCUNITSTRING");
                               IControl extraPAlarmLimitControl = _DeviceWidget.GetControl("EXTRAPALARMLIMIT");
                               IControl curveNameControl = _DeviceWidget.GetControl("CURVENAME");
                               IControl createNewCurveControl = _DeviceWidget.GetControl("EnterMatrixData");

                               // All eight controls must be found; if even one is missing, none is
                               // disabled.
                               if (refTempControl != null &&
                                   waterRefTempControl != null && waterRefDensControl != null &&
                                   concUnitCodeControl != null && concUnitStringControl != null &&
                                   extraPAlarmLimitControl != null && curveNameControl != null && 
                                   createNewCurveControl != null
                                   )
                               {
                                   refTempControl.Enabled =
                                   waterRefTempControl.Enabled =
                                   waterRefDensControl.Enabled =
                                   concUnitCodeControl.Enabled =
                                   concUnitStringControl.Enabled = 
                                   extraPAlarmLimitControl.Enabled = 
                                   curveNameControl.Enabled =
                                   createNewCurveControl.Enabled = 
                                   false;
                               }
                           }                         
                       }                      
                   }
               }
           );
        }
    }
}
