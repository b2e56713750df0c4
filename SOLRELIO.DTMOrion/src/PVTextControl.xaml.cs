/*
 * Shows the value selected by an enum process-variable item, together with its engineering unit
 * and a status icon. When the selected enum value or the device's unit value changes,
 * DataItemHasChanged rebinds the label item to the selected variable. It then chooses how to
 * display the unit from the unit variable's type and reads the value asynchronously. The callback
 * fills in the value and the unit text, and marks dynamic status. Between rebuilds, _OldPV,
 * _OldUnit and _NewUnit carry the state that decides whether the next change needs a full refresh.
 */
namespace SOLRELIO.DTMOrion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Controls;
    using SOLRELIO.Client;
    using System.Windows.Threading;
    using SOLRELIO.Util;
    using System.ComponentModel;
    using SOLRELIO.Core;
    using SOLRELIO.Network;

    /// <summary>
    /// Interaction logic for PVTextControl.xaml
    /// </summary>
    public partial class PVTextControl : DataControl
    {
        /// <summary>
        /// Latest unit value seen on the device when the selected PV is unchanged. It is cleared at
        /// each rebuild.
        /// </summary>
        private string _NewUnit = string.Empty;
        /// <summary>
        /// Unit value as a string from the last completed read. It is compared with _NewUnit to
        /// detect a unit change.
        /// </summary>
        private string _OldUnit = string.Empty;

        /// <summary>
        /// Instance of PV enum data item
        /// </summary>
        private EnumItem _OldPV;
        /// <summary>
        /// Holds the unit controls created for viscosity units, keyed by unit variable name. A
        /// later creation under the same name replaces the entry.
        /// </summary>
        Dictionary<string, IControl> _ControlList;

        /// <summary>
        /// Creates a new instance of <see cref="T:PVTextControl"/>.
        /// </summary>
        public PVTextControl()
        {
            InitializeComponent();
            base.Text = string.Empty;
            _ControlList = new Dictionary<string, IControl>();
        }

        /// <summary>        
        /// Takes necessary action when CurrentCulture is changed
        /// It updates (Re loads) the control based on new CurrentCulture
        /// It will be called on Localization event (under <see cref="m:Cancel"/> derived from <see cref="ILocalizable"/>
        /// </summary>
        /// <param name="culture">Current UI Culture</param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // Labels are reapplied after the base culture handling so they use the new culture.
            ApplyLabels();
        }

        /// <summary>
        /// Invoked when data item has changed
        /// </summary>
        protected override void DataItemHasChanged()
        {
            EnumDataItem enumItem = this.DataItem as EnumDataItem;
            if (enumItem == null || enumItem.CurrentEnumDataValue == null)
                return;

            VariableDefinition variableDef = this.Device.GetVariableDefinition(enumItem.CurrentEnumDataValue.Name);
            PVWaveTextDefinition definition = this.Definition as PVWaveTextDefinition;
            if (definition == null)
                return;

            // An enum value may have no variable definition, so the tooltip is set only when
            // one exists.
            if (variableDef != null)
                Text.ToolTip = Controller.ResourceProvider.GetString(variableDef.Description);

            VariableDefinition unitVarDef = null;
            // A rebuild happens when the selected enum value differs from _OldPV, or when a unit
            // was seen that differs from the last read. For example, with _OldUnit "3" and
            // _NewUnit "5", the label and unit are read again even though the PV is unchanged.
            if (enumItem != null)
            {
                if ((_OldPV != enumItem.CurrentEnumDataValue) || (!string.IsNullOrEmpty(_NewUnit) && _NewUnit != _OldUnit))
                {
                    // _OldPV is updated before the label item is checked. If the label item has no
                    // definition, the same selection does not retry until it changes.
                    _OldPV = enumItem.CurrentEnumDataValue;
                    _NewUnit = string.Empty;
                    SetLabelDataItem(enumItem.CurrentEnumDataValue.Name);
                    if (_LabelDataItem == null || _LabelDataItem.Definition == null)
                        return;

                    ItemCollection items = new ItemCollection();
                    items.Add(new Item(_LabelDataItem.Name));
                    if (!string.IsNullOrEmpty(_LabelDataItem.Definition.Unit))
                    {
                        // The old unit text and any earlier unit control are cleared before one of
                        // the unit strategies below is applied.
                        this.UnitText = string.Empty;
                        UnitAssignmentContainer.Content = null;
                        unitVarDef = this.Device.GetVariableDefinition(_LabelDataItem.Definition.Unit);
                        // With no definition for the unit, only the value is read and the unit
                        // text stays empty.
                        if (unitVarDef == null)
                        {
                            // No definition for the unit, so only the value is read.
                        }
                        else if (unitVarDef.TypeOf == "FixedUnitVariable")
                        {
                            UnitText = Device.ResourceProvider.GetString(unitVarDef.Label);
                        }
                        else if (unitVarDef.TypeOf == ConfigurationDefinitionType.SpecialViscosityUnitDataItem.ToString())
                        {
                            LabelDefinition def = new LabelDefinition();
                            def.Name = unitVarDef.Name;
                            def.TypeOf = ConfigurationDefinitionType.EnumLabel.ToString();
                            def.Description = Controller.ResourceProvider.GetString(unitVarDef.Description);
                            // Only on these three widgets is the unit selector written back
                            // automatically and labelled with a prompt.
                            if (Controller.Name == "ConfigIOMA1ScreenWidget" ||
                                Controller.Name == "ConfigIOMA2ScreenWidget" ||
                                Controller.Name == "ConfigIOFOScreenWidget")
                            {
                                def.AutoWrite = true;
                                def.Label = "SelectTheMeasurementUnit";
                            }
                            IControl control = this.Device.ControlFactory.CreateControl(Controller, null, def);
                            _ControlList[def.Name] = control;
                            UnitAssignmentContainer.Content = control as UIElement;
                        }
                        else
                        {
                            // Only in this branch is the unit item requested, so the callback's
                            // unit handling runs with a non-null unitVarDef.
                            items.Add(new Item(_LabelDataItem.Definition.Unit));
                            UnitText = string.Empty;
                        }
                    }
                    else
                    {
                        UnitText = string.Empty;
                    }
                    Device.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
                    {
                        // The control may have lost its device while the read was pending.
                        if (this.Device == null)
                            return;

                        if (readResponse != null && readResponse.ResultCollection != null
                            && readResponse.ResultCollection.Contains(_LabelDataItem.Name))
                        {
                            _LabelDataItem.Value = readResponse.ResultCollection[_LabelDataItem.Name].Value;
                        }

                        if (!string.IsNullOrEmpty(_LabelDataItem.Definition.Unit) && readResponse != null
                            && readResponse.ResultCollection != null
                            && readResponse.ResultCollection.Contains(_LabelDataItem.Definition.Unit))
                        {
                            object unit = readResponse.ResultCollection[_LabelDataItem.Definition.Unit].Value;
                            // A null unit ends the callback early, so the dynamic status step
                            // below is skipped.
                            if (unit == null)
                                return;

                            // For a special unit variable holding one of these two codes, the text
                            // comes from a synchronous read of the variable named by SpecialUnit.
                            if (unitVarDef.TypeOf == "SpecialUnitVariable"
                                && ((unit.ToString() == "253") || (unit.ToString() == "255")))
                            {
                                ItemCollection specialUnitItems = new ItemCollection();
                                specialUnitItems.Add(new Item(unitVarDef.SpecialUnit));

                                DiagnosticInfoCollection diagnosticInfo = null;

                                ItemValueResultCollection readValues = this.Device.ReadSync(new OperationContext { Priority = 1 }, specialUnitItems, out diagnosticInfo);

                                if (readValues != null && readValues[unitVarDef.SpecialUnit].Value != null)
                                {
                                    UnitText = readValues[unitVarDef.SpecialUnit].Value.ToString();
                                }
                            }
                            else if (unit is string)
                            {
                                UnitText = System.Convert.ToString(unit);
                            }
                            else
                            {
                                // A numeric unit code is converted to a unit name through the
                                // device configuration, then localised through the resource
                                // provider.
                                string unitName = Device.FDADeviceConfiguration.GetUnitText(_LabelDataItem.Name, System.Convert.ToInt32(unit));
                                UnitText = Device.ResourceProvider.GetString(unitName);
                            }
                            // Recorded so a later unit change can be detected by comparing it with
                            // _NewUnit.
                            _OldUnit = unit.ToString();
                        }

                        // Dynamic status is shown only if the definition is dynamic and the item
                        // already holds a device value.
                        if (this.Definition.IsDynamic)
                        {
                            if (this.DataItem != null && this.DataItem.DeviceValue != null)
                            {
                                SetStatus(IOStatus.Dynamic);
                                this.DataItem.IsDynamicData = true;
                            }
                        }
                    });
                    // The icon is hidden as soon as the read is issued, so stale status does not
                    // show while the read is pending.
                    StatusIcon.Visibility = Visibility.Hidden;
                }
                else if (_LabelDataItem != null && _LabelDataItem.Definition != null
                        && _LabelDataItem.Definition.Unit != null)
                {
                    // With no new PV selected, this step only records the current unit value in
                    // _NewUnit, so the next change can trigger a rebuild.
                    unitVarDef = this.Device.GetVariableDefinition(_LabelDataItem.Definition.Unit);
                    if (unitVarDef != null)
                    {
                        IVariable unitVar = this.Device.GetOrCreateVariable(unitVarDef.Name);
                        if (unitVar != null && unitVar.Value != null)
                        {
                            _NewUnit = unitVar.Value.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors every status change onto the status icon as well as the base control.
        /// </summary>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);
            this.StatusIcon.SetStatus(status);
        }

        /// <summary>
        /// Initializes the specified control.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (this.Device != null)
            {
                StatusIcon.Initialize(Device.Package);
            }

            this.LabelText = string.Empty;
            this.DataContext = this;

            //Specific
            PVWaveTextDefinition definition = this.Definition as PVWaveTextDefinition;
            if (definition == null)
                return;

            // A Width of -1 leaves Text's width unchanged.
            if (definition.Width != -1)
            {
                Text.Width = definition.Width;
            }
        }

        /// <summary>
        /// Disposes control.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Drops the reference to the last selected enum value when disposing.
                if (_OldPV != null)
                {
                    _OldPV = null;
                }
            }
            base.Dispose(disposable);
        }
    }
}
