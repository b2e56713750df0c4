/*
 * Shows a process-variable selector and, below it, the unit and value controls that match the
 * variable the user picks. Initialize puts a line-select control into PVAssignmentContainer and
 * attaches dataItem_PropertyChanged to the bindable data item of the same name. Each later change
 * is moved onto the UI thread, and the controls for the previous pick, tracked by _OldPV, are
 * removed. New controls are then built either by the PVTextControl path or by the unit
 * definition's TypeOf, and the handled value is recorded in _CurrentValue. Unloading calls Close,
 * while Dispose disposes the controls held in the three containers and detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.Controls 
{
    /// <summary>
    /// Interaction logic for PVAssignmentControl.xaml
    /// </summary>
    public partial class PVAssignmentControl : DataControl
    {
        #region Variables

        /// <summary>
        /// Data item value that was last handled. The handler skips a change whose value is the
        /// same object, and each branch that finishes building controls stores the new value here.
        /// </summary>
        private object _CurrentValue;
        /// <summary>
        /// Name of the variable whose controls are on screen now, passed to RemoveControl on the
        /// next change. While it is null or empty, RemoveControl does nothing.
        /// </summary>
        private string _OldPV;
        private VariableDefinition _OldunitDataItemDef; 
        /// <summary>
        /// Text definition last built by LoadPVTextControl; it stays null until that path runs and
        /// is reset by Dispose.
        /// </summary>
        private ElementDefinition _ChildControlDefinition;
        /// <summary>
        /// Created controls keyed by definition name. Storing a control under a name that is
        /// already present replaces the earlier entry instead of adding one.
        /// </summary>
        private Dictionary<string, IControl> _ControlList;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The Unloaded handler is attached here, not in Initialize, so Close runs whenever the
        /// control leaves the tree, even if it was never initialized. Dispose detaches it again.
        /// </summary>
        public PVAssignmentControl()
        {
            InitializeComponent();

            Unloaded += PVAssignmentControl_Unloaded;

            // The map must exist before Initialize or the handler can write to it.
            _ControlList = new Dictionary<string, IControl>();
        }

        #endregion

        #region Properties

        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Read-only view of _ChildControlDefinition: the text definition of the current value
        /// control, or null.
        /// </summary>
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition; }
        }
        #endregion

        #region IControl Members
        /// <summary>
        /// Needs Definition, Controller and Device to be set first. The select control is built
        /// under Definition.Name, the same name as the data item subscribed below, so a pick in it
        /// raises PropertyChanged and drives the rest of this class.
        /// </summary>
        public override void Initialize()
        {
            // Add the PV control to the UI
            WaveSelectDefinition waveSelectDefinition = new WaveSelectDefinition();
            waveSelectDefinition.Name = Definition.Name;
            waveSelectDefinition.Label = Definition.Label;
            waveSelectDefinition.TypeOf = SelectType.LineSelect.ToString();
            waveSelectDefinition.Description = Definition.Description;

            // For these three controller names the select control writes its choice at once and
            // shows a fixed label string instead of the configured one.
            if (Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
            {
                waveSelectDefinition.AutoWrite = true;
                waveSelectDefinition.Label = "Selectaprocessvariable";       
            }
            IControl pvControl = Device.ControlFactory.CreateControl(Controller, null, waveSelectDefinition);

            // If the factory returns null, nothing is shown or tracked, but the change handler is
            // still attached below.
            if (pvControl != null)
            {
                PVAssignmentContainer.Content = pvControl as UIElement;
                _ControlList[waveSelectDefinition.Name] = pvControl;
            }

            // Dispose fetches the data item by this same name to detach the handler, so the name
            // must not change between the two calls.
            DataItem dataItem = Controller.GetOrCreateBindableDataItem(Definition.Name);

            if (dataItem != null)
            {
                dataItem.PropertyChanged += dataItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Has the same shape as the handler, so Dispatcher.Invoke can call the handler again on
        /// the UI thread.
        /// </summary>
        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Disposes the controls in the unit, PV and value containers in that order, then drops the
        /// map and the cached definitions before the base class runs its own disposal.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Detached first, so an unload during teardown cannot call Close on a
                // half-disposed control.
                Unloaded -= PVAssignmentControl_Unloaded;
                
                // Unit
                if (UnitAssignmentContainer != null && UnitAssignmentContainer.Content != null)
                {
                    IControl control = UnitAssignmentContainer.Content as IControl;

                    if (control != null)
                    {
                        control.Dispose();
                        control = null;
                    }
                }

                // PV
                if (PVAssignmentContainer != null && PVAssignmentContainer.Content != null)
                {
                    IControl control = PVAssignmentContainer.Content as IControl;

                    // The handler is detached only when the PV control and its controller exist.
                    // Otherwise the data item keeps its reference to this control.
                    if (control != null && control.Controller != null)
                    {
                        // Looked up through the PV control's controller with the name Initialize
                        // used, so it should reach the same item the handler was attached to.
                        DataItem dataItem = control.Controller.GetOrCreateBindableDataItem(Definition.Name);

                        if (dataItem != null)
                        {
                            dataItem.PropertyChanged -= dataItem_PropertyChanged;
                        }

                        control.Dispose();
                        control = null;
                    }
                }

                // Value Assignment
                if (ValueAssignmentContainer != null && ValueAssignmentContainer.Content != null)
                {
                    IControl control = ValueAssignmentContainer.Content as IControl;

                    if (control != null)
                    {
                        control.Dispose();
                        control = null;
                    }
                }

                // Only the map's references are dropped here. Controls are disposed only if they
                // are still the content of one of the three containers above.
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

        #region Notification Handlers

        /// <summary>
        /// Runs on any thread. Off the UI thread it calls itself synchronously through
        /// PVAssignmentGrid's dispatcher, passing sender and e on, and the repeated call takes the
        /// else branch.
        /// </summary>
        private void dataItem_PropertyChanged(object sender, EventArgs e)
        {
            if (!PVAssignmentGrid.Dispatcher.CheckAccess())
            {
                PVAssignmentGrid.Dispatcher.
                    Invoke(DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged),
                           sender, new object[] { e });
            }
            else
            {
                // Only EnumDataItem senders are acted on. Any other sender falls through every
                // check and changes nothing.
                EnumDataItem dataItem = sender as EnumDataItem;

                // A change with no selected enum value leaves the current controls as they are.
                if (dataItem != null && dataItem.CurrentEnumDataValue == null)
                    return;

                // Both sides are typed object, so != compares references. The same boxed instance
                // is skipped, and any other instance counts as a new pick.
                if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.Value != _CurrentValue)
                {
                    // Remove the currently configured control if it exists
                    RemoveControl(_OldPV);

                    // The selected enum value's Name is used as a variable name to find its
                    // definition. It is looked up even on the PVTextControl path, which does not
                    // use it.
                    VariableDefinition dataItemDef = Device.GetVariableDefinition(dataItem.CurrentEnumDataValue.Name);

                    PVAssignmentDefinition pvAssignmentDefinition = Definition as PVAssignmentDefinition;

                    // A PVTextControl definition builds only a value text control and never looks
                    // at units.
                    if (Definition != null && !string.IsNullOrEmpty(pvAssignmentDefinition.ControlType) && pvAssignmentDefinition.ControlType == "PVTextControl")
                    {
                        LoadPVTextControl(pvAssignmentDefinition, dataItem);
                    }
                    else
                    {
                        // With no variable definition nothing is built, and _OldPV and
                        // _CurrentValue keep their old values, although the old controls were
                        // already removed above.
                        if (dataItemDef != null)
                        {
                            // A variable may name a unit item. Its definition's TypeOf selects
                            // which kind of unit control is built below.
                            if (dataItemDef.Unit != null)
                            {
                                VariableDefinition unitDataItemDef =
                                    Device.GetVariableDefinition(dataItemDef.Unit);

                                if (unitDataItemDef != null)
                                {
                                    _OldunitDataItemDef = unitDataItemDef;

                                    // One-item list used for a synchronous read of the unit's
                                    // current value in the branches that need it.
                                    ItemCollection dataItemList = new ItemCollection();

                                    switch (unitDataItemDef.TypeOf)
                                    {
                                        // A fixed unit is shown read-only through
                                        // LoadLineTextUnitControl, which also records _OldPV and
                                        // _CurrentValue.
                                        case "FixedUnitVariable":
                                            LoadLineTextUnitControl(unitDataItemDef, dataItem);
                                            break;
                                        // Editable text unit. Its label is the selected option's
                                        // text plus the localized word for unit, and its MaxLength
                                        // comes from the unit definition's MaxValue.
                                        case "UnitVariable":
                                            WaveTextDefinition unittextDefinition = new WaveTextDefinition();
                                            unittextDefinition.Name = unitDataItemDef.Name;
                                            unittextDefinition.Label = dataItem._CurrentEnumDataValue.Text + " " +
                                                                       Controller.ResourceProvider.GetString("Unit");

                                            unittextDefinition.TypeOf = SelectType.WaveTextControl.ToString();
                                            unittextDefinition.Description =
                                                Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                            unittextDefinition.MaxLength = unitDataItemDef.MaxValue;
                                            if (Controller.Name == "ConfigIOMA1ScreenWidget" ||
                                                Controller.Name == "ConfigIOMA2ScreenWidget" ||
                                                Controller.Name == "ConfigIOFOScreenWidget")
                                            {
                                                unittextDefinition.Label = "SelectTheMeasurementUnit";
                                            }

                                            IControl unitControl = Device.ControlFactory.CreateControl(Controller, null,
                                                                                                       unittextDefinition);

                                            UnitAssignmentContainer.Content = unitControl as UIElement;
                                            _ControlList[unittextDefinition.Name] = unitControl;

                                            // Recorded before the read, so a failed or empty read
                                            // still leaves this pick as the one RemoveControl
                                            // clears next time.
                                            _OldPV = dataItem._CurrentEnumDataValue.Name;

                                            dataItemList.Add(new Item(unitDataItemDef.Name));

                                            DiagnosticInfoCollection diagnostics = null;
                                            // Blocks until the device answers. Diagnostics are
                                            // received but not inspected.
                                            ItemValueResultCollection readValues =
                                                    Controller.Device.ReadSync(
                                                                                   new OperationContext() { Priority = OperationPriority.Synchronous },
                                                                                   dataItemList, out diagnostics);

                                            // The unit value is pushed through the new control's
                                            // controller only if the result holds an entry for the
                                            // unit name with a non-null value. The cast assumes
                                            // the factory built a DataControl.
                                            if (readValues != null && readValues.Count > 0 &&
                                                readValues.Contains(unitDataItemDef.Name))
                                            {
                                                object value = readValues[unitDataItemDef.Name].Value;

                                                if (value != null)
                                                {
                                                    // Set the unit
                                                    ((unitControl as DataControl).Controller).SetValue(
                                                                                                           unitDataItemDef.Name, value);
                                                }
                                            }
                                            _CurrentValue = dataItem.Value;
                                            break;                                          
                                        // Viscosity units get a select control only. No current
                                        // value is read, so the control shows whatever its
                                        // controller supplies.
                                        case "SpecialViscosityUnitDataItem":

                                            // Create the control that will show/set the unit
                                            WaveSelectDefinition waveSelectDefinition2 = new WaveSelectDefinition();
                                            waveSelectDefinition2.Name = unitDataItemDef.Name;
                                            waveSelectDefinition2.Label = dataItem.CurrentEnumDataValue.Text + " " +
                                                                          Controller.ResourceProvider.GetString("Unit");

                                            waveSelectDefinition2.TypeOf = SelectType.LineSelect.ToString();
                                            waveSelectDefinition2.Description =
                                                Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                            if (Controller.Name == "ConfigIOMA1ScreenWidget" ||
                                                Controller.Name == "ConfigIOMA2ScreenWidget" ||
                                                Controller.Name == "ConfigIOFOScreenWidget")
                                            {
                                                waveSelectDefinition2.AutoWrite = true;
                                                waveSelectDefinition2.Label = "SelectTheMeasurementUnit";
                                            }

                                            _OldPV = dataItem._CurrentEnumDataValue.Name;
                                            IControl viscosityControl = Device.ControlFactory.CreateControl(Controller, null,
                                                                                                            waveSelectDefinition2);

                                            _ControlList[waveSelectDefinition2.Name] = viscosityControl;
                                            UnitAssignmentContainer.Content = viscosityControl as UIElement;
                                            _CurrentValue = dataItem.Value;
                                            break;
                                        // Any other unit type gets a select control, is filled
                                        // with a synchronous read as in the UnitVariable branch,
                                        // and may be disabled.
                                        default:
                                            WaveSelectDefinition defaultUnitwaveSelectDefinition = new WaveSelectDefinition();
                                            defaultUnitwaveSelectDefinition.Name = unitDataItemDef.Name;
                                            defaultUnitwaveSelectDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " +
                                                                                    Controller.ResourceProvider.GetString("Unit");

                                            defaultUnitwaveSelectDefinition.TypeOf = SelectType.LineSelect.ToString();
                                            defaultUnitwaveSelectDefinition.Description =
                                                Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                            if (Controller.Name == "ConfigIOMA1ScreenWidget" ||
                                                Controller.Name == "ConfigIOMA2ScreenWidget" ||
                                                Controller.Name == "ConfigIOFOScreenWidget")
                                            {
                                                defaultUnitwaveSelectDefinition.AutoWrite = true;
                                                defaultUnitwaveSelectDefinition.Label = "SelectTheMeasurementUnit";
                                            }

                                            _OldPV = dataItem._CurrentEnumDataValue.Name;

                                            IControl defaultunitControl =
                                                Device.ControlFactory.CreateControl(Controller, null, defaultUnitwaveSelectDefinition);
                                            _ControlList[defaultUnitwaveSelectDefinition.Name] = defaultunitControl;

                                            UnitAssignmentContainer.Content = defaultunitControl as UIElement;

                                            // For these two totals the unit can be seen but not
                                            // changed.
                                            if (dataItem.CurrentEnumDataValue.Name == "MassTotal" ||
                                                dataItem.CurrentEnumDataValue.Name == "VolumeTotal")
                                            {
                                                Controller.DisableItem(unitDataItemDef.Name);
                                            }

                                            dataItemList.Add(new Item(unitDataItemDef.Name));

                                            DiagnosticInfoCollection diagnostics2 = null;
                                            ItemValueResultCollection readValues2 =
                                                Controller.Device.ReadSync(
                                                                               new OperationContext() { Priority = OperationPriority.Synchronous },
                                                                               dataItemList, out diagnostics2);

                                            if (readValues2 != null && readValues2.Count > 0 &&
                                                readValues2.Contains(unitDataItemDef.Name))
                                            {
                                                object value = readValues2[unitDataItemDef.Name].Value;

                                                if (value != null)
                                                {
                                                    // Set the unit
                                                    ((defaultunitControl as DataControl).Controller).SetValue(
                                                                                                              unitDataItemDef.Name, value);
                                                }
                                            }
                                            _CurrentValue = dataItem.Value;
                                            

                                            break;
                                    }
                                }
                                // No unit item specified in config
                                else
                                {
                                    // The variable names a unit that has no definition, so the
                                    // unit area is emptied but the pick is still recorded as
                                    // handled.
                                    UnitAssignmentContainer.Content = null;
                                    _OldPV = dataItem._CurrentEnumDataValue.Name;
                                    _CurrentValue = dataItem.Value;
                                }
                            }
                            // A custom unit item is not specified in config
                            else
                            {
                                // The variable has no unit, so the unit area is emptied and the
                                // pick is recorded as handled.
                                UnitAssignmentContainer.Content = null;
                                _OldPV = dataItem._CurrentEnumDataValue.Name;
                                _CurrentValue = dataItem.Value;
                            }
                        }
                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Builds a right-aligned text definition for the chosen variable and hands it to
        /// AddControl, which places it in ValueAssignmentContainer. Only the EnterConstant option
        /// gives an editable field, written to the configured constant item. Every other variable
        /// is shown read-only under its own name.
        /// </summary>
        private void LoadPVTextControl(PVAssignmentDefinition definition, EnumDataItem DataItem)
        {          
            string PVName = DataItem.CurrentEnumDataValue.Name;
            VariableDefinition dataItemDef = Device.GetVariableDefinition(DataItem.CurrentEnumDataValue.Name);

            TextDefinition textDefinition = new TextDefinition();
            textDefinition.ShowUnit = definition.ShowUnit;
            textDefinition.TextAlignment = "Right";
            if (PVName == "EnterConstant")
            {
                textDefinition.Name = definition.ConstantItemName;
                textDefinition.Label = DataItem.CurrentEnumDataValue.Text;
                // The constant entry has no variable definition of its own, so a fixed resource
                // string describes it.
                textDefinition.Description = Controller.ResourceProvider.GetString("res_Constant");
            }
            else
            {
                textDefinition.Name = PVName;
                textDefinition.Label = DataItem.CurrentEnumDataValue.Text;
                // A variable with no definition gets an empty description instead of a resource
                // lookup.
                textDefinition.Description  = dataItemDef != null ? Controller.ResourceProvider.GetString(dataItemDef.Description) : string.Empty;
            }
            // Both branches record the same selection state and differ only in whether the field
            // accepts input.
            if (PVName == "EnterConstant")
            {
                textDefinition.Enabled = true;
                _OldPV = PVName;
                _CurrentValue = DataItem.Value;
            }
            else
            {
                textDefinition.Enabled = false;
                _OldPV = PVName;
                _CurrentValue = DataItem.Value;
            }
            // Under this controller the None option leaves the value area empty and creates no
            // control, but the definition is still cached below.
            if (PVName == "None" && Controller.Name == "SpecialEquationPropertyGridWidget")
                ValueAssignmentContainer.Content = null;
            else
                AddControl(textDefinition, PVName);
            _ChildControlDefinition = textDefinition;
        }

        /// <summary>
        /// Shows a unit that cannot be changed. It builds a text control under the unit's name,
        /// places it in UnitAssignmentContainer and disables the item, then records the pick. Its
        /// label resource comes from Device.ResourceProvider, while the description uses
        /// Controller.ResourceProvider.
        /// </summary>
        public void LoadLineTextUnitControl(VariableDefinition unitDataItemDef, EnumDataItem dataItem)
        {
            WaveTextDefinition unittextDefinition = new WaveTextDefinition();
            unittextDefinition.Name = unitDataItemDef.Name;
            unittextDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " + Device.ResourceProvider.GetString("Unit");

            unittextDefinition.TypeOf = SelectType.WaveTextControl.ToString();
            unittextDefinition.Description = Controller.ResourceProvider.GetString(unitDataItemDef.Description);
            if (Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
            {
                unittextDefinition.Label = "SelectTheMeasurementUnit";
            }
            IControl unitControl = Device.ControlFactory.CreateControl(Controller, null, unittextDefinition);

            // Tracked under the unit name, replacing any earlier control stored under that name.
            _ControlList[unittextDefinition.Name] = unitControl;

            UnitAssignmentContainer.Content = unitControl as UIElement;

            // Do not change
            Controller.DisableItem(unittextDefinition.Name);

            // Records the pick here because the FixedUnitVariable case returns straight from this
            // call without setting these fields itself.
            _OldPV = dataItem._CurrentEnumDataValue.Name;
            _CurrentValue = dataItem.Value;
        }

        #region IDisposable Impelmentations

        /// <summary>
        /// Only unregisters from the device. Child controls and the data item handler are left to
        /// Dispose.
        /// </summary>
        public override void Close()
        {
            Device.RemoveControl(this);
        }
        #endregion

        #region Localization

        public override void OnCultureChanged(string culture)
        {

        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Creates the value control, tracks it and shows it in ValueAssignmentContainer. It then
        /// adds the control's item, and the unit item when GetUnitDataItem finds one, to the shared
        /// PVItems subscription, and subscribes the controller.
        /// </summary>
        private void AddControl(ControlDefinition controlDefinition, string dataItemName)
        {
            IControl control = Device.ControlFactory.CreateControl(Controller, null, controlDefinition);
            _ControlList[controlDefinition.Name] = control;
            ValueAssignmentContainer.Content = control as UIElement;

            // Also need to subscribe to any unit assignments
            IDeviceDataSubscription subscription = Controller.Device.GetOrCreateSubscription("PVItems");
            // The subscription is shared and reused, so each item is added only if it is not
            // already there, avoiding a second entry.
            if (!subscription.ContainsItem(controlDefinition.Name))
                subscription.AddItem(new Item(controlDefinition.Name));

            string unitDataItemName = GetUnitDataItem(dataItemName);

            if (!String.IsNullOrEmpty(unitDataItemName) && !subscription.ContainsItem(unitDataItemName))
            {
                subscription.AddItem(new Item(unitDataItemName));
            }

            // The subscription is registered with the controller once and then reused on later
            // calls.
            if (!Controller.WidgetSubscriptions.Contains(subscription))
                Controller.WidgetSubscriptions.Add(subscription);

            Controller.Subscribe();
        }

        /// <summary>
        /// Empty names are ignored. Otherwise it finds the control by name through the controller,
        /// drops its unit item (if any) and its own item from PVItems, then removes the control. If
        /// PVItems is not among the widget subscriptions, the indexer lookup is reached anyway.
        /// </summary>
        private void RemoveControl(string name)
        {
            if (!String.IsNullOrEmpty(name))
            {
                IControl control = Controller.GetControl(name);

                if (control != null)
                {
                    // Unit control
                    string unitDataItemName = GetUnitDataItem(name);
                    // For example, a variable whose unit definition is a UnitVariable has both its
                    // unit item and its own item removed, while a FixedUnitVariable unit leaves
                    // only the variable's item to remove.
                    if (!String.IsNullOrEmpty(unitDataItemName))
                    {
                        Controller.WidgetSubscriptions["PVItems"].RemoveItem(unitDataItemName);
                    }

                    // PV control
                    Controller.WidgetSubscriptions["PVItems"].RemoveItem(control.Definition.Name);

                    Controller.RemoveControl(control);
                }
            }
        }

        /// <summary>
        /// Returns the unit item's name only when the variable has a unit whose definition exists
        /// and whose TypeOf is UnitVariable. For fixed, viscosity or other unit types, for no unit,
        /// and for an empty name it returns null.
        /// </summary>
        private string GetUnitDataItem(string dataItemName)
        {
            if (!String.IsNullOrEmpty(dataItemName))
            {
                VariableDefinition dataItemDef = Device.GetVariableDefinition(dataItemName);

                // Are we controlling a unit?
                if (dataItemDef != null && dataItemDef.Unit != null)
                {
                    VariableDefinition unitDataItemDef =
                        Device.GetVariableDefinition(dataItemDef.Unit);

                    if (unitDataItemDef != null && (unitDataItemDef.TypeOf == "UnitVariable"))
                    {
                        return unitDataItemDef.Name;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Runs when the control leaves the visual tree, so the device drops it even if Dispose is
        /// never called.
        /// </summary>
        private void PVAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
