/*
 * After the widget subscribes, labels the unit of the PV text controls for the primary, secondary
 * and tertiary mA output variable codes. This runs once per instance. AfterSubscribe checks the
 * subscription response and, on the first good one, calls HandlePVUnit for the three code items.
 * HandlePVUnit passes whatever GetPVUnitText returns to SetUnitText, which writes it to two
 * controls per code item: the item's own name and the same name with a 12 suffix. The
 * _IsPVUnitUpdated flag is what limits the update to one run.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    partial class SpecialUnitMediator : WidgetMediatorBase
    {
        /// <summary>
        /// The is PV unit updated
        /// </summary>
        private bool _IsPVUnitUpdated;

        public SpecialUnitMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Updates the unit text of the variable controls once after subscription.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs">The item value read result event args.</param>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // A missing widget, device, response or result collection, or an error status, logs
            // and returns before the flag is set, so a later successful subscription can still
            // apply the units.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("SpecialUnitMediator :: AfterSubscribe : Verification value  is NULL");
                return;
            }
            // The flag is set before the three calls, so an empty unit on the first pass is not
            // retried on later subscriptions.
            if (!_IsPVUnitUpdated)
            {
                _IsPVUnitUpdated = true;
                // Each pair links a variable-code item to the controls it labels; for example,
                // PrimaryMAOVariableCode labels the PrimaryMAOVariableCode and
                // PrimaryMAOVariableCode12 controls.
                HandlePVUnit("PrimaryMAOVariableCode", new string[] { "PrimaryMAOVariableCode", "PrimaryMAOVariableCode12" });
                HandlePVUnit("SecondaryVariableCodeHART", new string[] { "SecondaryVariableCodeHART", "SecondaryVariableCodeHART12" });
                HandlePVUnit("TertiaryMAOSource", new string[] { "TertiaryMAOSource", "TertiaryMAOSource12" });
            }
        }

        /// <summary>
        /// Labels the controls with the unit of the variable that the variable-code item assigns
        /// (empty: no unit).
        /// </summary>
        private void HandlePVUnit(string variableCodeItemName, string[] controls)
        {
            // The unit text is looked up once and then applied to every control in the array.
            SetUnitText(controls, GetPVUnitText(variableCodeItemName));
        }

        /// <summary>
        /// Sets the unit text.
        /// </summary>
        /// <param name="controls">The controls.</param>
        /// <param name="pvUnitText">The pv unit text.</param>
        private void SetUnitText(string[] controls, string pvUnitText)
        {
            // Without the widget or device no control can be found, so the method logs and leaves
            // all labels as they are.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("SpecialUnitMediator :: SetUnitText : Verification value  is NULL");
                return;
            }
            foreach (string conName in controls)
            {
                IControl control = _DeviceWidget.GetControl(conName);
                // Only PVTextControl instances are labelled; names with no control or with another
                // control type are passed over.
                if (control != null && control is PVTextControl)
                {
                    PVTextControl poTextControl = control as PVTextControl;
                    if (poTextControl != null)
                    {
                        // A non-empty unit goes through SetUnitLabel. An empty one is logged as an
                        // error for that control, and the unit data item is cleared with an empty
                        // string instead.
                        if (!string.IsNullOrEmpty(pvUnitText))
                        {
                            poTextControl.SetUnitLabel(pvUnitText);
                            _IsPVUnitUpdated = true;
                        }
                        else
                        {
                            _Log.Error(string.Format("SpecialUnitMediator :: SetUnitText : {0} value is Empty", conName));
                            poTextControl.SetUnitDataItem("");
                        }
                    }
                }
            }
        }
    }
}
