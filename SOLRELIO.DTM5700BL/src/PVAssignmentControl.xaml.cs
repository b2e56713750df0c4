/*
 * Shows a process-variable picker and, under it, a unit control or a value control chosen by what
 * the picker holds. Initialize puts a select control named after Definition into
 * PVAssignmentContainer and attaches dataItem_PropertyChanged to the bindable data item of the
 * same name. Each change of that item is handled on the UI thread: the control tied to the
 * previous selection (_OldPV) is removed. Then either a value text control is loaded through
 * LoadPVTextControl, or a unit control is chosen by the TypeOf of the selected variable's unit
 * definition. _OldPV and _CurrentValue carry the last handled selection from one change to the
 * next, and _ControlList keeps each created control under its definition name until Dispose clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    public partial class PVAssignmentControl : DataControl
    {
        #region Fields

        // Event Handlers
        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Value of the selection item last handled; dataItem_PropertyChanged rebuilds nothing when
        /// a change arrives carrying this same value, and each completed branch stores the new
        /// value here.
        /// </summary>
        private Object _CurrentValue;

        // Old PV
        private String _OldPV;

        // Store the old unit variable control
        private VariableDefinition _OldunitDataItemDef;

        // Defines the control for the asssigned process variable
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        public ControlDefinition Definition { get; set; }

        // Definition for the dynamic control loaded for the Donor process variable
        private ElementDefinition _ChildControlDefinition;

        /// <summary>
        /// Created controls keyed by their definition name; the indexer assignment replaces an
        /// entry with the same name instead of throwing, so reselecting a variable just overwrites
        /// its slot.
        /// </summary>
        private Dictionary<string, IControl> _ControlList;

        #endregion

        #region Public Properties

        /// <summary>
        /// Text definition last built by LoadPVTextControl; it stays null until that path runs, and
        /// Dispose sets it back to null.
        /// </summary>
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition; }
        }

        #endregion

        #region Constructor

        // Initialize component
        public PVAssignmentControl()
        {
            // Builds the XAML content, which has to happen before the containers and
            // PVAssignmentGrid below are used.
            InitializeComponent();

            // Unloading calls Close, which hands this control to Device.RemoveControl; Dispose
            // detaches this handler again.
            Unloaded += PVAssignmentControl_Unloaded;

            // The list exists from construction so that Initialize and the change handler can
            // store controls before any selection is made.
            _ControlList = new Dictionary<string, IControl>();
        }

        #endregion

        #region Initialize Function

        /// <summary>
        /// Definition, Controller and Device are all dereferenced here, so they must be set before
        /// Initialize runs.
        /// </summary>
        public override void Initialize()
        {
            // Add Combo Box for the PV Selection
            WaveSelectDefinition WaveSelectDefinition = new WaveSelectDefinition();

            // The picker takes Definition.Name, which is also the name of the data item fetched
            // below and the key under which the picker is kept in _ControlList.
            WaveSelectDefinition.Name = Definition.Name;
            WaveSelectDefinition.Label = Definition.Label;
            WaveSelectDefinition.TypeOf = "LineSelect";
            WaveSelectDefinition.Description = Definition.Description;

            // For the three configuration screen widgets the picker gets AutoWrite and a fixed
            // label key in place of Definition.Label; every other controller keeps
            // Definition.Label.
            if (Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" ||
                Controller.Name == "ConfigIOFOScreenWidget")
            {
                WaveSelectDefinition.AutoWrite = true;
                WaveSelectDefinition.Label = "Selectaprocessvariable";
            }

            // CreateControl can yield null; only a non-null picker is placed in the container and
            // recorded.
            IControl NewControl = Device.ControlFactory.CreateControl(Controller, null, WaveSelectDefinition);

            if (NewControl != null)
            {
                PVAssignmentContainer.Content = NewControl as UIElement;
                _ControlList[WaveSelectDefinition.Name] = NewControl;
            }

            // Subscribing to this item's PropertyChanged is what drives every later unit and value
            // control; Dispose removes the same handler by fetching the item again by
            // Definition.Name.
            DataItem pvselection = Controller.GetOrCreateBindableDataItem(Definition.Name);

            if (pvselection != null)
                pvselection.PropertyChanged += dataItem_PropertyChanged;
        }

        #endregion

        #region Dispose Function

        // Dispose the custom control
        protected override void Dispose(Boolean disposable)
        {
            // Managed cleanup runs only when disposable is true; base.Dispose is called in both
            // cases.
            if (disposable)
            {
                Unloaded -= PVAssignmentControl_Unloaded;

                // Disposes whichever unit control the container currently holds, if it is an
                // IControl.
                if (UnitAssignmentContainer != null && UnitAssignmentContainer.Content != null)
                {
                    if (UnitAssignmentContainer.Content is IControl iControl)
                    {
                        iControl.Dispose();
                        iControl = null;
                    }
                }

                // The picker's own Controller is used to fetch the item Initialize subscribed to,
                // so the handler is removed before the picker itself is disposed.
                if (PVAssignmentContainer != null && PVAssignmentContainer.Content != null &&
                    PVAssignmentContainer.Content is IControl iContainerControl)
                {
                    if (iContainerControl.Controller != null)
                    {
                        DataItem pvselection =
                            iContainerControl.Controller.GetOrCreateBindableDataItem(Definition.Name);

                        if (pvselection != null)
                        {
                            pvselection.PropertyChanged -= dataItem_PropertyChanged;
                        }

                        iContainerControl.Dispose();
                        iContainerControl = null;
                    }
                }

                // Disposes the value control that AddControl placed in ValueAssignmentContainer.
                if (ValueAssignmentContainer != null && ValueAssignmentContainer.Content != null)
                {
                    if (ValueAssignmentContainer.Content is IControl iControl)
                    {
                        iControl.Dispose();
                        iControl = null;
                    }
                }

                // Clearing only drops the references held in the list; the controls are not
                // disposed through it.
                if (_ControlList != null)
                {
                    _ControlList.Clear();
                    _ControlList = null;
                }

                _ChildControlDefinition = null;
                _OldunitDataItemDef = null;
            }

            base.Dispose(disposable);
        }

        #endregion

        #region Event Handling Functions

        /// <summary>
        /// Rebuilds the unit and value areas when the PV selection changes; it compares against
        /// _CurrentValue, tears down the old selection through RemoveControl, then branches on the
        /// definition's ControlType and the unit's TypeOf.
        /// </summary>
        private void dataItem_PropertyChanged(Object sender, EventArgs e)
        {
            // Off the UI thread the else branch re-invokes this same handler synchronously through
            // the dispatcher with the same sender and args, so all control creation below runs on
            // the UI thread.
            if (PVAssignmentGrid.Dispatcher.CheckAccess())
            {
                // A missing Controller or Device ends the handling without touching _CurrentValue
                // or _OldPV.
                if (Controller == null || Device == null || Controller.Device == null)
                    return;

                // Only an EnumDataItem sender with both a Value and a current enum entry is
                // handled; any other sender leaves the controls as they are.
                EnumDataItem dataItem = sender as EnumDataItem;

                if (dataItem != null && dataItem.Value != null && dataItem.CurrentEnumDataValue != null)
                {
                    // A change that reports the value already recorded in _CurrentValue does
                    // nothing, which keeps repeated notifications from rebuilding the controls.
                    if (dataItem.Value != _CurrentValue)
                    {
                        // Removal runs first, using the previous selection's name; on the first
                        // change _OldPV is still null, so RemoveControl does nothing.
                        RemoveControl(_OldPV);

                        String dataItemName = dataItem.CurrentEnumDataValue.Name;
                        // The variable definition is looked up by the enum entry's Name, while
                        // labels below use its Text.
                        VariableDefinition pvDataItemDef = Device.GetVariableDefinition(dataItemName);

                        PVAssignmentDefinition pvAssignmentDefinition = Definition as PVAssignmentDefinition;
                        // In PVTextControl mode unit handling is skipped entirely;
                        // LoadPVTextControl records _OldPV and _CurrentValue itself, which is why
                        // this branch returns.
                        if (Definition != null && pvAssignmentDefinition != null &&
                            !String.IsNullOrEmpty(pvAssignmentDefinition.ControlType) &&
                            pvAssignmentDefinition.ControlType == "PVTextControl")
                        {
                            LoadPVTextControl(pvAssignmentDefinition, dataItem);
                            return;
                        }

                        // A selection with no variable definition, or one with no Unit, goes to
                        // the else branches that empty the unit area and record the selection.
                        if (pvDataItemDef != null)
                        {
                            if (pvDataItemDef.Unit != null)
                            {
                                VariableDefinition unitDataItemDef = Device.GetVariableDefinition(pvDataItemDef.Unit);

                                if (unitDataItemDef != null)
                                {
                                    // Remembers the unit definition now in use; in this code only
                                    // Dispose clears it again.
                                    _OldunitDataItemDef = unitDataItemDef;
                                    // Collects the single unit item that the UnitVariable and
                                    // default cases read from the device.
                                    ItemCollection unitDataItems = new ItemCollection();

                                    // FixedUnitVariable gives a disabled text control,
                                    // UnitVariable gives a text control plus a high-priority read,
                                    // SpecialViscosityUnitDataItem gives a select control with no
                                    // read, and any other type gives a select control that may be
                                    // disabled plus a normal-priority read.
                                    switch (unitDataItemDef.TypeOf)
                                    {
                                        case "FixedUnitVariable":
                                            // LoadLineTextUnitControl sets _OldPV and
                                            // _CurrentValue on its own, so the return that follows
                                            // skips the shared assignment after the switch.
                                            LoadLineTextUnitControl(unitDataItemDef, dataItem);
                                            return;
                                        case "UnitVariable":
                                            {
                                                // The label joins the selection text and the
                                                // localized "Unit" string, e.g. a selection with
                                                // Text "Density" gets "Density " followed by the
                                                // resource text.
                                                WaveTextDefinition textDefinition = new WaveTextDefinition();
                                                textDefinition.Name = unitDataItemDef.Name;

                                                textDefinition.Label = dataItem._CurrentEnumDataValue.Text + " " +
                                                                       Controller.ResourceProvider.GetString("Unit");
                                                textDefinition.TypeOf = "WaveTextControl";
                                                textDefinition.Description =
                                                    Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                                // The text length limit comes from the unit
                                                // definition's MaxValue.
                                                textDefinition.MaxLength = unitDataItemDef.MaxValue;

                                                // The three configuration screen widgets use a fixed
                                                // label key in place of the composed one.
                                                if (Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
                                                {
                                                    textDefinition.Label = "SelectTheMeasurementUnit";
                                                }

                                                IControl uiElement = Device.ControlFactory.CreateControl(Controller, null, textDefinition);
                                                UnitAssignmentContainer.Content = uiElement as UIElement;
                                                _ControlList[textDefinition.Name] = uiElement;
                                                // Recording the selection name lets the next change
                                                // pass it to RemoveControl.
                                                _OldPV = dataItem._CurrentEnumDataValue.Name;

                                                unitDataItems.Add(new Item(unitDataItemDef.Name));

                                                if (unitDataItems.Count > 0)
                                                {
                                                    // Validate
                                                    if (Controller == null || Controller.Device == null)
                                                        return;

                                                    // The unit read is issued at High priority within
                                                    // the controller's session.
                                                    OperationContext context = new OperationContext();
                                                    context.Priority = OperationPriority.High;
                                                    context.SessionID = Controller.SessionID;

                                                    // The read completes later, so the callback checks
                                                    // Controller and Device again before copying the
                                                    // unit value into the new text control's controller
                                                    // through SetValue.
                                                    Controller.Device.ReadAsync(context, unitDataItems, readResponse =>
                                                    {
                                                        // Validate
                                                        if (Controller == null || Controller.Device == null)
                                                            return;

                                                        // The value is copied only when the response has a
                                                        // non-empty result collection holding the unit name
                                                        // with a non-null value; otherwise the control keeps
                                                        // whatever it had.
                                                        if (readResponse != null && readResponse.ResultCollection != null &&
                                                            readResponse.ResultCollection.Count > 0
                                                            && readResponse.ResultCollection.Contains(unitDataItemDef.Name)
                                                            && readResponse.ResultCollection[unitDataItemDef.Name].Value !=
                                                            null)
                                                        {
                                                            object unitValue =
                                                                readResponse.ResultCollection[unitDataItemDef.Name].Value;

                                                            if (unitValue != null)
                                                            {
                                                                (uiElement as DataControl).Controller
                                                                    .SetValue(unitDataItemDef.Name, unitValue);
                                                            }
                                                        }
                                                    });
                                                }
                                            }
                                            break;
                                        // Built like the default case but with no items disabled
                                        // and no device read, so the select control relies on its
                                        // own binding for its value.
                                        case "SpecialViscosityUnitDataItem":
                                            {
                                                WaveSelectDefinition unitSelectDefinition = new WaveSelectDefinition();
                                                unitSelectDefinition.Name = unitDataItemDef.Name;

                                                unitSelectDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " +
                                                                              Controller.ResourceProvider.GetString("Unit");
                                                unitSelectDefinition.TypeOf = "LineSelect";
                                                unitSelectDefinition.Description =
                                                    Controller.ResourceProvider.GetString(unitDataItemDef.Description);

                                                if (Controller.Name == "ConfigIOMA1ScreenWidget" ||
                                                    Controller.Name == "ConfigIOMA2ScreenWidget" ||
                                                    Controller.Name == "ConfigIOFOScreenWidget")
                                                {
                                                    // For the configuration screen widgets the unit
                                                    // select writes automatically and uses a fixed label
                                                    // key.
                                                    unitSelectDefinition.AutoWrite = true;
                                                    unitSelectDefinition.Label = "SelectTheMeasurementUnit";
                                                }

                                                // Stores the selection name for the next call to
                                                // RemoveControl.
                                                _OldPV = dataItem._CurrentEnumDataValue.Name;

                                                IControl control =
                                                    Device.ControlFactory.CreateControl(Controller, null, unitSelectDefinition);

                                                _ControlList[unitSelectDefinition.Name] = control;
                                                UnitAssignmentContainer.Content = control as UIElement;
                                            }
                                            break;
                                        default:
                                            {
                                                // Default unit case: a select control, the same
                                                // label rules, then selective disabling and a read
                                                // of the current unit code.
                                                WaveSelectDefinition unitSelectDefinition = new WaveSelectDefinition();
                                                unitSelectDefinition.Name = unitDataItemDef.Name;

                                                unitSelectDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " +
                                                                              Controller.ResourceProvider.GetString("Unit");
                                                unitSelectDefinition.TypeOf = "LineSelect";
                                                unitSelectDefinition.Description =
                                                    Controller.ResourceProvider.GetString(unitDataItemDef.Description);

                                                if (Controller.Name == "ConfigIOMA1ScreenWidget" ||
                                                    Controller.Name == "ConfigIOMA2ScreenWidget" ||
                                                    Controller.Name == "ConfigIOFOScreenWidget")
                                                {
                                                    unitSelectDefinition.AutoWrite = true;
                                                    unitSelectDefinition.Label = "SelectTheMeasurementUnit";
                                                }

                                                _OldPV = dataItem._CurrentEnumDataValue.Name;

                                                IControl uiElement = Device.ControlFactory.CreateControl(Controller, null, unitSelectDefinition);
                                                _ControlList[unitSelectDefinition.Name] = uiElement;
                                                // The new unit control is shown before any
                                                // disabling, so DisableItem below acts on a control
                                                // already registered with the controller.
                                                UnitAssignmentContainer.Content = uiElement as UIElement;

                                                // If Total selected, disable unit selection control
                                                if (dataItem.CurrentEnumDataValue.Name == "MassTotal" || dataItem.CurrentEnumDataValue.Name == "VolumeTotal")
                                                {
                                                    // Disabling goes by unitDataItemDef.Name, which is
                                                    // the same name the select definition was given.
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                // The unit items named in this and the following
                                                // checks are disabled whatever variable was
                                                // selected, since the test is on the unit name
                                                // rather than the selection.
                                                if (unitSelectDefinition.Name == "DriveGainUnitCode" || unitSelectDefinition.Name == "InputVoltageUnitCode")
                                                {
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                if (unitSelectDefinition.Name == "VolumeTotalUnitCode" ||
                                                    unitSelectDefinition.Name == "VolumeInvUnitCode" ||
                                                    unitSelectDefinition.Name == "APIVolTotalUnitCode" ||
                                                    unitSelectDefinition.Name == "APIVolInvUnitCode" ||
                                                    unitSelectDefinition.Name == "CMStdVolTotCodeUnitCode" ||
                                                    unitSelectDefinition.Name == "CMStdVolInvCodeUnitCode")
                                                {
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                if (unitSelectDefinition.Name == "CMNetMassTotalUnitsCode" ||
                                                    unitSelectDefinition.Name == "CMNetMassInvUnitsCode")
                                                {
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                if (unitSelectDefinition.Name == "CMNetVolumeTotUnitsCode" ||
                                                    unitSelectDefinition.Name == "CMNetVolumeInvUnitsCode")
                                                {
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                if (unitSelectDefinition.Name == "GasStdVolTotUnitCode" ||
                                                    unitSelectDefinition.Name == "GasStdVolInvUnitCode")
                                                {
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                if (unitSelectDefinition.Name == "MassTotalUnitCode" ||
                                                    unitSelectDefinition.Name == "MassInvUnitCode")
                                                {
                                                    Controller.DisableItem(unitDataItemDef.Name);
                                                }

                                                // The unit item is queued for the read only after
                                                // any disabling.
                                                unitDataItems.Add(new Item(unitDataItemDef.Name));

                                                // Validate
                                                if (Controller == null || Controller.Device == null)
                                                    return;

                                                // This read is issued at Normal priority, where the
                                                // UnitVariable case uses High.
                                                OperationContext context = new OperationContext();
                                                context.Priority = OperationPriority.Normal;
                                                context.SessionID = Controller.SessionID;

                                                // Same callback pattern as the UnitVariable read:
                                                // Controller and Device are checked again, and a
                                                // non-null unit code is pushed into the new select
                                                // control's controller.
                                                Controller.Device.ReadAsync(context, unitDataItems, readCompleted =>
                                                {
                                                    // Validate
                                                    if (Controller == null || Controller.Device == null)
                                                        return;

                                                    // Unlike the UnitVariable read there is no count
                                                    // check here; Contains alone decides whether the
                                                    // unit name is present.
                                                    if (readCompleted != null && readCompleted.ResultCollection != null &&
                                                        readCompleted.ResultCollection.Contains(unitDataItemDef.Name)
                                                        && readCompleted.ResultCollection[unitDataItemDef.Name].Value !=
                                                        null)
                                                    {
                                                        object unitCode =
                                                            readCompleted.ResultCollection[unitDataItemDef.Name].Value;

                                                        if (unitCode != null)
                                                        {
                                                            (uiElement as DataControl).Controller
                                                                .SetValue(unitDataItemDef.Name, unitCode);
                                                        }
                                                    }
                                                });
                                            }
                                            break;
                                    }

                                    // Reached after the UnitVariable, viscosity and default cases;
                                    // FixedUnitVariable returns earlier and records the value
                                    // itself.
                                    _CurrentValue = dataItem.Value;
                                }
                                else
                                {
                                    // The unit name resolves to no definition, so the unit area is
                                    // emptied while the selection is still recorded.
                                    UnitAssignmentContainer.Content = null;
                                    _OldPV = dataItem._CurrentEnumDataValue.Name;
                                    _CurrentValue = dataItem.Value;
                                }
                            }
                            else
                            {
                                // The variable has no definition or no unit, so nothing is shown
                                // in the unit area.
                                UnitAssignmentContainer.Content = null;
                                _OldPV = dataItem._CurrentEnumDataValue.Name;
                                _CurrentValue = dataItem.Value;
                            }
                        }
                    }
                }
            }
            else
                PVAssignmentGrid.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged), sender, e);
        }

        /// <summary>
        /// Builds the value control for a selection in PVTextControl mode: a constant entry gets an
        /// enabled text bound to ConstantItemName, any other selection gets a disabled text bound
        /// to the variable itself.
        /// </summary>
        private void LoadPVTextControl(PVAssignmentDefinition definition, EnumDataItem DataItem)
        {
            String dataItemName = DataItem.CurrentEnumDataValue.Name;
            // Any selection other than "EnterConstant" takes its description from this definition.
            VariableDefinition pvDataItemDef = Device.GetVariableDefinition(DataItem.CurrentEnumDataValue.Name);

            // A plain TextDefinition, right aligned, with ShowUnit taken from the assignment
            // definition.
            TextDefinition pvTextDefinition = new TextDefinition();

            pvTextDefinition.ShowUnit = definition.ShowUnit;

            pvTextDefinition.TextAlignment = "Right";

            // "EnterConstant" is described as "res_Constant"; every other selection by its variable.
            if (dataItemName == "EnterConstant")
            {
                // For a constant the control binds to ConstantItemName rather than to the
                // selection name, so AddControl subscribes that item.
                pvTextDefinition.Name = definition.ConstantItemName;

                pvTextDefinition.Label = DataItem.CurrentEnumDataValue.Text;
                pvTextDefinition.Description = Controller.ResourceProvider.GetString("res_Constant");
            }
            else
            {
                pvTextDefinition.Name = dataItemName;

                pvTextDefinition.Label = DataItem.CurrentEnumDataValue.Text;
                pvTextDefinition.Description = pvDataItemDef != null ? Controller.ResourceProvider.GetString(pvDataItemDef.Description) : string.Empty;
            }

            // Only a constant entry can be edited; a variable's value is shown disabled.
            if (dataItemName == "EnterConstant")
            {
                pvTextDefinition.Enabled = true;

                // Both branches record the same name and value, so the next change removes by the
                // selection name.
                _OldPV = dataItemName;

                _CurrentValue = DataItem.Value;
            }
            else
            {
                pvTextDefinition.Enabled = false;

                _OldPV = dataItemName;

                _CurrentValue = DataItem.Value;
            }

            // The SpecialEquationPropertyGridWidget shows nothing for "None", and no control is
            // created or subscribed in that case.
            if (dataItemName == "None" && Controller.Name == "SpecialEquationPropertyGridWidget")
            {
                ValueAssignmentContainer.Content = null;
            }
            else
            {
                // The selection name, not the definition name, is passed on, so the unit item is
                // looked up from the selected variable even for a constant.
                AddControl(pvTextDefinition, dataItemName);
            }

            // Recorded even when the value area was emptied just above.
            _ChildControlDefinition = pvTextDefinition;
        }

        /// <summary>
        /// Shows a fixed unit as a disabled text control and records the selection; it is used for
        /// the FixedUnitVariable case.
        /// </summary>
        public void LoadLineTextUnitControl(VariableDefinition unitDataItemDef, EnumDataItem dataItem)
        {
            // If this guard returns, _OldPV and _CurrentValue stay unchanged, so a later change
            // carrying the same value is handled again.
            if (Controller == null || Controller.ResourceProvider == null || dataItem.CurrentEnumDataValue == null || Device == null
                || Device.ResourceProvider == null)
                return;

            WaveTextDefinition WaveTextDefinition = new WaveTextDefinition();
            WaveTextDefinition.Name = unitDataItemDef.Name;

            // The "Unit" text comes from Device.ResourceProvider here, while the description comes
            // from Controller.ResourceProvider.
            WaveTextDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " +
                                       Device.ResourceProvider.GetString("Unit");
            WaveTextDefinition.TypeOf = "WaveTextControl";
            WaveTextDefinition.Description = Controller.ResourceProvider.GetString(unitDataItemDef.Description);

            if (Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" ||
                Controller.Name == "ConfigIOFOScreenWidget")
            {
                // The three configuration screen widgets use a fixed label key instead.
                WaveTextDefinition.Label = "SelectTheMeasurementUnit";
            }

            IControl uiElement = Device.ControlFactory.CreateControl(Controller, null, WaveTextDefinition);
            _ControlList[WaveTextDefinition.Name] = uiElement;
            UnitAssignmentContainer.Content = uiElement as UIElement;

            // Set tool-tip
            if (UnitAssignmentContainer != null && UnitAssignmentContainer.Content != null &&
                !String.IsNullOrEmpty(unitDataItemDef.Description))
            {
                // The tooltip is set only when the created content is a TextControl exposing a
                // Text part; any other control type gets none.
                TextControl innerControl = UnitAssignmentContainer.Content as TextControl;
                if (innerControl != null && innerControl.Text != null)
                {
                    innerControl.Text.ToolTip = Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                }
            }

            // The fixed unit is always disabled, so it can be seen but not changed.
            Controller.DisableItem(WaveTextDefinition.Name);

            // Records the selection so the caller's shared assignment is not needed after its
            // return.
            _OldPV = dataItem._CurrentEnumDataValue.Name;

            _CurrentValue = dataItem.Value;
        }

        #endregion

        #region Implemented Interface Functions

        // Close the custom widget
        public override void Close()
        {
            // Hands this control to the device for removal; it runs when the control is unloaded.
            Device.RemoveControl(this);
        }

        /// <summary>
        /// Does nothing on a culture change, so labels built earlier keep their first resolved
        /// text.
        /// </summary>
        public override void OnCultureChanged(String culture)
        {
        }

        #endregion

        #region Auxillary Functions

        /// <summary>
        /// Shows the value control, then makes sure the "PVItems" subscription holds its item and,
        /// when one exists, the selected variable's UnitVariable item before subscribing the
        /// controller.
        /// </summary>
        private void AddControl(ControlDefinition controlDefinition, String dataItemName)
        {
            // The new control replaces any earlier content of ValueAssignmentContainer and is
            // recorded under its definition name.
            IControl newControl =
                Device.ControlFactory.CreateControl(Controller, null, controlDefinition);

            _ControlList[controlDefinition.Name] = newControl;
            ValueAssignmentContainer.Content = newControl as UIElement;

            // The subscription is requested on every call; the ContainsItem checks below keep each
            // item from being added twice.
            IDeviceDataSubscription pvSubscription = Controller.Device.CreateSubscription("PVItems", Controller.SessionID);

            if (!pvSubscription.ContainsItem(controlDefinition.Name))
            {
                pvSubscription.AddItem(new Item(controlDefinition.Name));
            }

            // A unit item comes back only when the variable's unit is of type "UnitVariable", so
            // fixed and select-type units are not subscribed here.
            String unitDataItemName = GetUnitDataItem(dataItemName);

            if (!String.IsNullOrEmpty(unitDataItemName) && !pvSubscription.ContainsItem(unitDataItemName))
            {
                pvSubscription.AddItem(new Item(unitDataItemName));
            }

            // The subscription is registered with the widget only once, however many times a
            // control is added.
            if (!Controller.WidgetSubscriptions.Contains(pvSubscription))
            {
                Controller.WidgetSubscriptions.Add(pvSubscription);
            }

            // Subscribe runs after the items are in place, so the new items are included.
            Controller.Subscribe();
        }

        /// <summary>
        /// Reverses AddControl for the control found under the given name: its unit item and its
        /// own item leave "PVItems", then the controller drops the control.
        /// </summary>
        private void RemoveControl(String name)
        {
            // An empty name or a name with no registered control leaves everything unchanged.
            if (!String.IsNullOrEmpty(name))
            {
                IControl control = Controller.GetControl(name);

                if (control != null)
                {
                    String unitDataItemName = GetUnitDataItem(name);

                    if (!String.IsNullOrEmpty(unitDataItemName))
                    {
                        // The "PVItems" subscription is fetched by name here, so it must already
                        // be registered with the widget, as AddControl does.
                        Controller.WidgetSubscriptions["PVItems"].RemoveItem(unitDataItemName);
                    }

                    // Removal uses the control's definition name, which for a constant is
                    // ConstantItemName rather than the selection name.
                    Controller.WidgetSubscriptions["PVItems"].RemoveItem(control.Definition.Name);
                    Controller.RemoveControl(control);
                }
            }
        }

        /// <summary>
        /// Resolves a variable name to the name of its unit item in two lookups, variable then
        /// unit, and returns it only when the unit's TypeOf is "UnitVariable"; for example a
        /// variable whose unit is a FixedUnitVariable yields null.
        /// </summary>
        private String GetUnitDataItem(String dataItemName)
        {
            if (!String.IsNullOrEmpty(dataItemName))
            {
                VariableDefinition pvDataItemDef = Device.GetVariableDefinition(dataItemName);

                // An unknown name resolves to no definition and so has no unit item.
                if (pvDataItemDef != null && pvDataItemDef.Unit != null)
                {
                    VariableDefinition unitDataItemDef = Device.GetVariableDefinition(pvDataItemDef.Unit);

                    if (unitDataItemDef != null && unitDataItemDef.TypeOf == "UnitVariable")
                    {
                        return unitDataItemDef.Name;
                    }
                }
            }

            // Null for an empty name, a variable without a unit, or a unit of any other type.
            return null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The control closes itself when it leaves the visual tree.
        /// </summary>
        void PVAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
