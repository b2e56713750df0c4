/*
 * Puts a unit label on PV text controls once the widget's subscription succeeds. AfterSubscribe
 * logs and returns on a missing widget, device, response or result collection, or on an error
 * status. Otherwise it sets _IsPVUnitUpdated and hands HandlePVUnit the key
 * "SecondaryVariableCodeHART" with two control names. SetUnitText applies one unit text to each
 * named control that is a PVTextControl.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Controls;
using System.Xml.Serialization;

namespace SOLRELIO.DTM1600RALTEVIO
{
    partial class SpecialUnitMediator : WidgetMediatorBase
    {
        public SpecialUnitMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, Controller, widgetDefinition, logger) 
        {           
           _Log = logger;         
        }

        /// <summary>
        /// Set to true on a successful subscription and whenever SetUnitText applies a non-empty
        /// label; nothing here resets it.
        /// </summary>
        bool _IsPVUnitUpdated;

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_DeviceWidget == null || (_DeviceWidget.Device == null) || (Device == null) || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null|| StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("SpecialUnitMediator :: AfterSubscribe : Verification value  is NULL");
                return;
            }
            _IsPVUnitUpdated = true;
            // Both control names are passed together so they receive the same unit text.
            string[] controls = new string[2] { "SecondaryVariableCodeHART", "SecondaryVariableCodeHART12" }; 
            HandlePVUnit("SecondaryVariableCodeHART", controls);
        }

        private void SetUnitText(string[] controls, string pvUnitText)
        {
            if (_DeviceWidget == null || (_DeviceWidget.Device == null) || (Device == null))
            {
                _Log.Error("SpecialUnitMediator :: SetUnitText : Verification value  is NULL");
                return;
            }
            foreach (string name in controls)
            {
                IControl control = _DeviceWidget.GetControl(name);
                // Names that resolve to no control, or to another control type, are skipped
                // without logging.
                if ((control != null) && (control is PVTextControl))
                {
                    PVTextControl pvTextControl = control as PVTextControl;
                    if (pvTextControl != null)
                    {
                        if (!string.IsNullOrEmpty(pvUnitText))
                        {
                            pvTextControl.SetUnitLabel(pvUnitText);
                            _IsPVUnitUpdated = true;
                        }
                        else
                        {
                            // An empty unit is logged and clears the control's unit data item
                            // instead of setting a blank label.
                            _Log.Error(string.Format("SpecialUnitMediator :: SetUnitText : {0} value is Empty",name));
                            pvTextControl.SetUnitDataItem(string.Empty);
                        }
                    }
                }
            }
        }
    }
}
