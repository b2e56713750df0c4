namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Handles the mediation between data and HMI widget in Offline mode
    /// </summary>
    public class MaOutputOfflineMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the MaOutputOfflineMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="Controller">The object implementing Widget controller</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public MaOutputOfflineMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called after subscribing to the structures in the widget
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A SubscriptionEvent object that provides information about the event.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            this.UpdateUnits();
        }

        /// <summary>
        /// Updated Unit AT 4 and 20 mA
        /// </summary>
        private void UpdateUnits()
        {
            if (this.Device == null)
            {
                return;
            }

            // The secondary variable's HART code is mapped through its enumeration to a variable
            // definition, and that definition's unit is shown on both the 4 mA and 20 mA fields.
            IVariable pvUnitCode = this.Device.GetOrCreateVariable("SecondaryVariableCodeHART");

            if (pvUnitCode != null && pvUnitCode.Value != null)
            {
                EnumerationDefinition enums = this.Device.GetEnumeration("SecondaryVariableCodeHARTEnumeration");
                if (enums != null)
                {
                    EnumItemDefinition item = enums.GetItemMatchingValue(pvUnitCode.Value.ToString());
                    // If the code has no matching enumeration entry, the units are left as they
                    // were instead of being cleared.
                    if (item != null && !string.IsNullOrEmpty(item.Name))
                    {
                        VariableDefinition vd = this.Device.GetVariableDefinition(item.Name);
                        if (vd != null && !string.IsNullOrEmpty(vd.Unit))
                        {
                            VariableDefinition resVar = this.Device.GetVariableDefinition(vd.Unit) as VariableDefinition;

                            this.SetUnit("SecondaryVariableAt4mA", vd.Unit);
                            this.SetUnit("SecondaryVariableAt20mA", vd.Unit);
                        }
                        else
                        {
                            this.SetUnit("SecondaryVariableAt4mA", string.Empty);
                            this.SetUnit("SecondaryVariableAt20mA", string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the DateItemUnits to control
        /// </summary>
        /// <param name="controlName">The name of the control</param>
        /// <param name="unit">The unit to be set</param>
        private void SetUnit(string controlName, string unit)
        {
            if (this._DeviceWidget == null)
            {
                return;
            }

            IControl control = this._DeviceWidget.GetControl(controlName);

            if (control != null && control is TextControl)
            {
                TextControl textControl = control as TextControl;
                if (textControl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        textControl.SetUnitDataItem(string.Empty);
                    }
                }
            }
        }
    }
}
