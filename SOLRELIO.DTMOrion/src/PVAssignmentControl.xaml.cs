/*
 * Hosts a process-variable selector and rebuilds the dependent child controls whenever the
 * selected choice changes. Initialize creates a line-select control for the data item named by
 * Definition and listens to that item's PropertyChanged event. Each new choice then runs through
 * dataItem_PropertyChanged, which first removes the controls of the previous choice (_OldPV). It
 * then loads either a value text control, when the definition asks for "PVTextControl", or a unit
 * control chosen by the unit variable's TypeOf. AddControl and RemoveControl keep the shared
 * "PVItems" device subscription in step with the value control shown. Definition, Controller and
 * Device must be set before Initialize, and Dispose undoes the event hookup and disposes the
 * hosted children.
 */
namespace SOLRELIO.DTMOrion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.UI;

    /// <summary>
    /// Interaction logic for PVAssignmentControl.xaml
    /// </summary>
    public partial class PVAssignmentControl : DataControl
    {
        /// <summary>
        /// private field
        /// </summary>
        private object _CurrentValue;

        /// <summary>
        /// Name of the enum choice whose controls were last loaded; RemoveControl receives it
        /// before the controls for a new choice are built, and it stays null until the first choice
        /// is handled.
        /// </summary>
        private string _OldPV;

        private VariableDefinition _OldunitDataItemDef;
        /// <summary>
        /// Set by LoadPVTextControl to the text definition it built, even when the control itself
        /// is not added, and exposed through ChildControlDefinition.
        /// </summary>
        private ElementDefinition _ChildControlDefinition;
        /// <summary>
        /// Keyed by control definition name, so rebuilding a control with the same name overwrites
        /// the earlier entry instead of adding a duplicate.
        /// </summary>
        private Dictionary<string, IControl> _ControlList;

        /// <summary>
        /// Hides the base Definition; the change handler casts this value to
        /// PVAssignmentDefinition, so the extra PV settings apply only when an instance of that
        /// type is assigned here.
        /// </summary>
        public new ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets the Child Control Definition
        /// </summary>
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition; }
        }

        /// <summary>
        /// Initializes a new instance of the PVAssignmentControl class.
        /// </summary>
        public PVAssignmentControl()
        {
            this.InitializeComponent();
            // Unloading routes to Close, which removes this control from the device.
            this.Unloaded += this.PVAssignmentControl_Unloaded;
            this._ControlList = new Dictionary<string, IControl>();

        }

        /// <summary>
        /// Initialize method.
        /// </summary>
        public override void Initialize()
        {
            // The selector mirrors this control's name, label and description, so the child
            // line-select binds to the same data item that the handler below listens to.
            WaveSelectDefinition controlDefinition = new WaveSelectDefinition();
            controlDefinition.Name = this.Definition.Name;
            controlDefinition.Label = this.Definition.Label;
            controlDefinition.TypeOf = "LineSelect";
            controlDefinition.Description = this.Definition.Description;
            // A lazily loaded definition starts with the selector disabled.
            if (this.Definition.LazyLoad)
            {
                controlDefinition.Enabled = false;
            }

            // For these three controller names the selector writes its choice at once (AutoWrite)
            // and uses a fixed label key in place of the definition's label.
            if(Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
            {
                 controlDefinition.AutoWrite = true;
                 controlDefinition.Label = "Selectaprocessvariable";
            }

            IControl propertyLineSelect = this.Device.ControlFactory.CreateControl(this.Controller, null, controlDefinition);
            // When the factory returns null nothing is hosted or recorded, but the data item
            // subscription below is still made.
            if (propertyLineSelect != null)
            {
                this.PVAssignmentContainer.Content = propertyLineSelect as UIElement;
                this._ControlList[controlDefinition.Name] = propertyLineSelect;
            }
            
            // Listening to the same bindable item the selector edits makes every new choice flow
            // into dataItem_PropertyChanged.
            DataItem dataItem = this.Controller.GetOrCreateBindableDataItem(this.Definition.Name);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.dataItem_PropertyChanged);
            }
        }

        /// <summary>
        /// Disposes resource used by class.
        /// </summary>
        /// <param name="disposable">Indicates whether this class should dispose.</param>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Teardown runs only for disposable == true; base.Dispose is called either way.
                this.Unloaded -= this.PVAssignmentControl_Unloaded;
                if (this.UnitAssignmentContainer != null)
                {
                    if (this.UnitAssignmentContainer.Content != null)
                    {
                        IControl unitContent = this.UnitAssignmentContainer.Content as IControl;
                        if (unitContent != null)
                        {
                           unitContent.Dispose();
                           unitContent = null;
                        }
                    }
                }

                if (this.PVAssignmentContainer != null)
                {
                    if (this.PVAssignmentContainer.Content != null)
                    {
                        IControl pvContent = this.PVAssignmentContainer.Content as IControl;
                        if ((pvContent != null) && (pvContent.Controller != null))
                        {
                            // The item is fetched through the child's own Controller, and the
                            // handler is detached before the child is disposed; removing a newly
                            // built delegate works because delegates compare equal by target and
                            // method.
                            DataItem dataItem = pvContent.Controller.GetOrCreateBindableDataItem(this.Definition.Name);
                            if (dataItem != null)
                            {
                                dataItem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.dataItem_PropertyChanged);
                            }

                            pvContent.Dispose();
                            pvContent = null;
                        }
                    }
                }
                if (this.ValueAssignmentContainer != null)
                {
                    if (this.ValueAssignmentContainer.Content != null)
                    {
                        IControl pvContent = this.ValueAssignmentContainer.Content as IControl;
                        if (pvContent != null)
                        {
                            pvContent.Dispose();
                            pvContent = null;
                        }
                    }
                }
                // Clearing and nulling the list drops every child reference; later code that
                // indexes _ControlList would fail after this point.
                if (this._ControlList != null)
                {
                    this._ControlList.Clear();
                    this._ControlList = null;
                }

                this._ChildControlDefinition = null;
                this._OldunitDataItemDef = null;
            }

            base.Dispose(disposable);
        }

        /// <summary>
        /// DataItem changed event
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">EventArgs</param>
        private void dataItem_PropertyChanged(object sender, EventArgs e)
        {
            // Work off the UI thread is re-entered synchronously on the grid's dispatcher through
            // Dispatcher.Invoke, so every branch below touches the containers on the UI thread.
            if (this.PVAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem dataItem = sender as EnumDataItem;
                VariableDefinition unitDataItemDef;
                WaveTextDefinition controlDefinition;
                // Only an EnumDataItem with a current choice is handled, and a value equal to
                // _CurrentValue is skipped; both operands are object, so != here compares
                // references, not boxed contents.
                if ((dataItem != null) && (dataItem.CurrentEnumDataValue != null) && (dataItem.Value != this._CurrentValue))
                {
                    // The previous choice's value control and its subscription items are removed
                    // before anything new is created.
                    this.RemoveControl(this._OldPV);
                    VariableDefinition definition = this.Device.GetVariableDefinition(dataItem.CurrentEnumDataValue.Name);
                    PVAssignmentDefinition PvAssignmentDef = this.Definition as PVAssignmentDefinition;

                    // PVTextControl mode takes precedence: the chosen choice's own variable
                    // definition is not needed, because LoadPVTextControl looks it up itself.
                    if ((this.Definition != null) && (PvAssignmentDef != null) && (!String.IsNullOrEmpty(PvAssignmentDef.ControlType)) && (PvAssignmentDef.ControlType == "PVTextControl"))
                    {
                        // For any value other than 251, a hot constant item is set back to not hot
                        // before the text control is rebuilt. Convert.ToInt16 turns a null value
                        // into 0 and throws for values outside the Int16 range.
                        if (Convert.ToInt16(dataItem.Value) != 251)
                         {
                              if ((!String.IsNullOrEmpty(PvAssignmentDef.ConstantItemName)) && (Controller != null))
                              {
                                   DataItem constantDataItem = Controller.GetItem(PvAssignmentDef.ConstantItemName);
                                   if ((constantDataItem != null) && constantDataItem.IsHot)
                                   {
                                        constantDataItem.IsHot = false;
                                   }
                              }
                         }

                        this.LoadPVTextControl(PvAssignmentDef, dataItem);
                    }
                    else if (definition != null)
                    {
                        // Without a Unit, or with a Unit name that has no definition, the unit
                        // container is emptied (see the else branches below) and the choice is
                        // still recorded.
                        if (definition.Unit != null)
                        {
                            unitDataItemDef = this.Device.GetVariableDefinition(definition.Unit);
                            if (unitDataItemDef != null)
                            {
                                // This assignment is also where _OldunitDataItemDef gets its
                                // value; Dispose clears it.
                                this._OldunitDataItemDef = unitDataItemDef;
                                SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
                                switch (unitDataItemDef.TypeOf)
                                {
                                    // A fixed unit gets a disabled text control that shows the
                                    // unit without letting it be changed.
                                    case "FixedUnitVariable":
                                        this.LoadLineTextUnitControl(unitDataItemDef, dataItem);
                                        break;
                                    
                                    case "UnitVariable":
                                        // An editable unit uses a text control whose label is the
                                        // choice text plus the localized word for unit; for
                                        // example, a choice "Density" gives "Density " followed by
                                        // the resource string for "Unit".
                                        controlDefinition = new WaveTextDefinition();
                                        controlDefinition.Name = unitDataItemDef.Name;
                                        controlDefinition.Label = dataItem._CurrentEnumDataValue.Text + " " + Controller.ResourceProvider.GetString("Unit");
                                        controlDefinition.TypeOf = "WaveTextControl";
                                        controlDefinition.Description = this.Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                         // MaxLength comes from the unit variable's MaxValue.
                                         controlDefinition.MaxLength = unitDataItemDef.MaxValue;

                                        if(Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
                                        {
                                            controlDefinition.Label = "SelectTheMeasurementUnit";
                                        }
                                        IControl uiElement = this.Device.ControlFactory.CreateControl(this.Controller, null, controlDefinition);

                                        this.UnitAssignmentContainer.Content = uiElement as UIElement;
                                        this._ControlList[controlDefinition.Name] = uiElement;
                                        // Recorded before the read is issued, so a later change
                                        // removes this choice's controls even if the read has not
                                        // returned yet.
                                        this._OldPV = dataItem._CurrentEnumDataValue.Name;
                                        items.Add(new Item(unitDataItemDef.Name));
                                        if (items.Count > 0)
                                        {
                                            if ((this.Controller != null) && (this.Controller.Device != null))
                                            {
                                                // The current unit is read at priority 0 and copied
                                                // into the new control's controller. _CurrentValue
                                                // is updated only inside this callback, and only
                                                // while Controller and its Device still exist, so a
                                                // repeat notification that arrives before the read
                                                // completes is not filtered.
                                                this.Controller.Device.ReadAsync(new OperationContext() { Priority = 0 }, items, (DeviceReadCallback)delegate(ReadResponse readResponse)
                                                    {
                                                        if ((this.Controller == null) || (this.Controller.Device == null))
                                                        {
                                                            return;
                                                        }

                                                        // The copy happens only when the response actually
                                                        // carries a non-null value for this unit name;
                                                        // otherwise the control keeps whatever its
                                                        // controller already held.
                                                        if ((readResponse != null) && (readResponse.ResultCollection != null) && (readResponse.ResultCollection.Count > 0) && (readResponse.ResultCollection.Contains(unitDataItemDef.Name)) && (readResponse.ResultCollection[unitDataItemDef.Name].Value != null))
                                                        {
                                                            object value = readResponse.ResultCollection[unitDataItemDef.Name].Value;
                                                            if (value != null)
                                                            {
                                                                (uiElement as DataControl).Controller.SetValue(unitDataItemDef.Name, value);
                                                            }
                                                        }
                                                                                                                    
                                                        this._CurrentValue = dataItem.Value;
                                                    });
                                            }

                                        }

                                        break;
                                    // This unit type gets a selector, but no device read is made,
                                    // and _CurrentValue is updated at once.
                                    case "SpecialViscosityUnitDataItem":
                                        WaveSelectDefinition unitDataDefinition = new  WaveSelectDefinition();
                                        unitDataDefinition.Name = unitDataItemDef.Name;
                                        unitDataDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " + Controller.ResourceProvider.GetString("Unit");
                                        unitDataDefinition.TypeOf = "LineSelect";
                                        unitDataDefinition.Description = this.Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                        if(Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
                                        {
                                           unitDataDefinition.AutoWrite = true;
                                           unitDataDefinition.Label = "SelectTheMeasurementUnit"; 
                                        }                                        
                                        this._OldPV = dataItem._CurrentEnumDataValue.Name;
                                        IControl unitElement = this.Device.ControlFactory.CreateControl(this.Controller, null, unitDataDefinition);
                                        this._ControlList[unitDataDefinition.Name] = unitElement;

                                        this.UnitAssignmentContainer.Content = unitElement as UIElement;
                                        this._CurrentValue = dataItem.Value;
                                        break;
                                    default:
                                        // Any other unit TypeOf also gets a selector, and its
                                        // current unit is read at priority 1 before being copied
                                        // into the control.
                                        WaveSelectDefinition waveDefinition = new WaveSelectDefinition();
                                        waveDefinition.Name = unitDataItemDef.Name;
                                        waveDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " + Controller.ResourceProvider.GetString("Unit");
                                        waveDefinition.TypeOf = "LineSelect";
                                        waveDefinition.Description = this.Controller.ResourceProvider.GetString(unitDataItemDef.Description);
                                        
                                        if(Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
                                        {
                                            waveDefinition.AutoWrite = true;
                                           waveDefinition.Label = "SelectTheMeasurementUnit";
                                        }

                                        this._OldPV = dataItem._CurrentEnumDataValue.Name;
                                        IControl LineUnitElement = this.Device.ControlFactory.CreateControl(this.Controller, null, waveDefinition);
                                        this._ControlList[waveDefinition.Name] = LineUnitElement;
                                        this.UnitAssignmentContainer.Content = LineUnitElement as UIElement;

                                        // For the MassTotal and VolumeTotal choices the unit item
                                        // is disabled, so their unit is shown but cannot be
                                        // changed.
                                        if (dataItem.CurrentEnumDataValue.Name == "MassTotal" || dataItem.CurrentEnumDataValue.Name == "VolumeTotal")
                                        {
                                            Controller.DisableItem(unitDataItemDef.Name);
                                        }

                                        items.Add(new Item(unitDataItemDef.Name));
                                        if ((this.Controller != null) && (this.Controller.Device != null))
                                        {
                                            this.Controller.Device.ReadAsync(new OperationContext() { Priority = 1 }, items, (DeviceReadCallback)delegate(ReadResponse readCompleted)
                                            {
                                                if ((this.Controller == null) || (this.Controller.Device == null))
                                                {
                                                    return;
                                                }

                                                if ((readCompleted != null) && (readCompleted.ResultCollection != null) && (readCompleted.ResultCollection.Contains(unitDataItemDef.Name)) && (readCompleted.ResultCollection[unitDataItemDef.Name].Value != null))
                                                {
                                                    object value = readCompleted.ResultCollection[unitDataItemDef.Name].Value;
                                                    if (value != null)
                                                    {
                                                        (LineUnitElement as DataControl).Controller.SetValue(unitDataItemDef.Name, value);
                                                    }
                                                }
                                                // As in the UnitVariable case, _CurrentValue changes
                                                // only when this callback runs while Controller and
                                                // Device are present.
                                                this._CurrentValue = dataItem.Value;
                                            });
                                        }

                                        break;
                                }
                            }
                            else
                            {
                                // A unit name that has no definition leaves no unit control, but
                                // the choice is still recorded as handled.
                                this.UnitAssignmentContainer.Content = null;
                                this._OldPV = dataItem._CurrentEnumDataValue.Name;
                                this._CurrentValue = dataItem.Value;
                            }
                        }
                        else
                        {
                            // A variable without a Unit leaves no unit control, and the choice is
                            // recorded as handled.
                            this.UnitAssignmentContainer.Content = null;
                            this._OldPV = dataItem._CurrentEnumDataValue.Name;
                            this._CurrentValue = dataItem.Value;
                        }
                    }
                }
            }
            else
            {
                // The same sender and event arguments are passed on, so the re-entered call sees
                // exactly the notification that arrived off the UI thread.
                this.PVAssignmentGrid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(this.dataItem_PropertyChanged), sender, e);
            }
        }

        /// <summary>
        /// Loads Text Control
        /// </summary>
        /// <param name="definition">PVAssignment Definition</param>
        /// <param name="DataItem">Enum DataItem</param>
        private void LoadPVTextControl(PVAssignmentDefinition definition, EnumDataItem DataItem)
        {
            string CurrentText = DataItem.CurrentEnumDataValue.Name;
            // The definition may be null; it is used below only for the description, which then
            // falls back to an empty string.
            VariableDefinition tempLineUnitItemDef = this.Device.GetVariableDefinition(DataItem.CurrentEnumDataValue.Name);
            TextDefinition controlDefinition = new TextDefinition();
            controlDefinition.ShowUnit = definition.ShowUnit;
            controlDefinition.TextAlignment = "Right";
            // The "EnterConstant" choice binds the text control to the configured constant item
            // rather than to a variable named after the choice, and describes it with the
            // "res_Constant" resource.
            if (CurrentText == "EnterConstant")
            {
                controlDefinition.Name = definition.ConstantItemName;

                controlDefinition.Label = DataItem.CurrentEnumDataValue.Text;
                controlDefinition.Description = Controller.ResourceProvider.GetString("res_Constant");
            }
            else
            {
                controlDefinition.Name = CurrentText;
                controlDefinition.Label = DataItem.CurrentEnumDataValue.Text;
                controlDefinition.Description = tempLineUnitItemDef != null ? Controller.ResourceProvider.GetString(tempLineUnitItemDef.Description) : string.Empty;
            }           

             // Only the constant is editable; any other choice shows its variable's value
             // read-only. Both branches record _OldPV and _CurrentValue the same way.
             if (DataItem.CurrentEnumDataValue.Name == "EnterConstant")
            {
                controlDefinition.Enabled = true;
                this._OldPV = CurrentText;
                this._CurrentValue = DataItem.Value; 
            }
            else
            {
                controlDefinition.Enabled = false;
                this._OldPV = CurrentText;
                this._CurrentValue = DataItem.Value;
            }
            
            // Under "SpecialEquationPropertyGridWidget", choosing "None" empties the value area
            // instead of creating a control. The definition is still stored as
            // ChildControlDefinition below.
            if (( CurrentText == "None" ) &&  ( Controller.Name == "SpecialEquationPropertyGridWidget") )
            {
                ValueAssignmentContainer.Content = null;
            }
            else 
            { 
                this.AddControl(controlDefinition, CurrentText);

                }
            this._ChildControlDefinition = controlDefinition;

        }

        /// <summary>
        /// Loads Line Text Control
        /// </summary>
        public void LoadLineTextUnitControl(VariableDefinition unitDataItemDef, EnumDataItem dataItem)
        {
            WaveTextDefinition tempControlDefinition = new WaveTextDefinition();
            tempControlDefinition.Name = unitDataItemDef.Name;
            // The label's unit word is taken from Device.ResourceProvider, while the description
            // comes from Controller.ResourceProvider.
            tempControlDefinition.Label = dataItem.CurrentEnumDataValue.Text + " " + this.Device.ResourceProvider.GetString("Unit");
            tempControlDefinition.TypeOf = "WaveTextControl";
            tempControlDefinition.Description = this.Controller.ResourceProvider.GetString(unitDataItemDef.Description);

            if(Controller.Name == "ConfigIOMA1ScreenWidget" || Controller.Name == "ConfigIOMA2ScreenWidget" || Controller.Name == "ConfigIOFOScreenWidget")
            {
                tempControlDefinition.Label = "SelectTheMeasurementUnit";
            }
            
            IControl unit = this.Device.ControlFactory.CreateControl(this.Controller, null, tempControlDefinition);
            this._ControlList[tempControlDefinition.Name] = unit;
            this.UnitAssignmentContainer.Content = unit as UIElement;
            // Disabling the item after creation makes the fixed unit display-only; _OldPV and
            // _CurrentValue are recorded at once because no device read is made.
            this.Controller.DisableItem(tempControlDefinition.Name);
            this._OldPV = dataItem._CurrentEnumDataValue.Name;
            this._CurrentValue = dataItem.Value;
        }

        /// <summary>
        /// Close method.
        /// </summary>
        public override void Close()
        {
            // Runs on Unloaded; it only removes this control from the device and does not call
            // Dispose.
            this.Device.RemoveControl(this);
        }

        /// <summary>
        /// OnCultureChanged method.
        /// </summary>
        /// <param name="culture">string type</param>
        public override void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Adding Control
        /// </summary>
        /// <param name="controlDefinition">Control Definition</param>
        /// <param name="dataItemName">DataItem Name</param>
        private void AddControl(ControlDefinition controlDefinition, string dataItemName)
        {       
            
            // Creates the value control, records it and places it in the value container before it
            // is subscribed for updates.
            IControl control = this.Device.ControlFactory.CreateControl(this.Controller, null, controlDefinition);
            this._ControlList[controlDefinition.Name] = control;
            this.ValueAssignmentContainer.Content = control as UIElement;

            // All value controls share one device subscription named "PVItems". The ContainsItem
            // checks keep each item in it only once when the same choice is loaded again.
            IDeviceDataSubscription subscription = this.Controller.Device.GetOrCreateSubscription("PVItems");
            if (!subscription.ContainsItem(controlDefinition.Name))
            {
                subscription.AddItem(new Item(controlDefinition.Name));
            }

            // Only units whose TypeOf is "UnitVariable" are subscribed, since GetUnitDataItem
            // returns null for every other unit.
            string unitDataItem = this.GetUnitDataItem(dataItemName);
            if (!string.IsNullOrEmpty(unitDataItem) && !subscription.ContainsItem(unitDataItem))
            {
                subscription.AddItem(new Item(unitDataItem));
            }
                                    
            // The shared subscription is registered with the widget once, and then Subscribe
            // activates it.
            if (!this.Controller.WidgetSubscriptions.Contains(subscription))
            {
                this.Controller.WidgetSubscriptions.Add(subscription);
            }

            this.Controller.Subscribe();

        }

        /// <summary>
        /// Removing Control
        /// </summary>
        /// <param name="name">DataItem Name</param>
        private void RemoveControl(string name)
        {
            // A null or empty name, such as the null _OldPV on the first change, does nothing.
            if (!string.IsNullOrEmpty(name))
            {
                // Nothing is removed unless the controller still knows a control under this name.
                IControl control = this.Controller.GetControl(name);
                if (control != null)
                {
                    string unitDataItem = this.GetUnitDataItem(name);
                    if (!string.IsNullOrEmpty(unitDataItem))
                    {
                        // Reverses AddControl by taking the unit item and then the control's own
                        // item out of "PVItems", and removing the control from the controller. It
                        // expects that subscription to be registered in WidgetSubscriptions.
                        this.Controller.WidgetSubscriptions["PVItems"].RemoveItem(unitDataItem);
                    }

                    this.Controller.WidgetSubscriptions["PVItems"].RemoveItem(control.Definition.Name);
                    this.Controller.RemoveControl(control);
                }
            }
        }

        /// <summary>
        /// Gets Unit DataItem
        /// </summary>
        /// <param name="dataItemName">DataItem Name</param>
        /// <returns>String type</returns>
        private string GetUnitDataItem(string dataItemName)
        {
            // Returns the unit variable's name only when the variable has a Unit whose definition
            // has TypeOf "UnitVariable". For example, a variable whose Unit resolves to a
            // "FixedUnitVariable" yields null, as do an empty name and any missing definition.
            if (!string.IsNullOrEmpty(dataItemName))
            {
                VariableDefinition dataItemDef = this.Device.GetVariableDefinition(dataItemName);
                if ((dataItemDef != null) && (dataItemDef.Unit != null))
                {
                    VariableDefinition unitdataItemDef = this.Device.GetVariableDefinition(dataItemDef.Unit);
                    if ((unitdataItemDef != null) && (unitdataItemDef.TypeOf == "UnitVariable"))
                    {
                        return unitdataItemDef.Name;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unloaded event.
        /// </summary>
        /// <param name="sender">object type</param>
        /// <param name="e">RoutedEventArgs</param>
        private void PVAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
          // Unloading closes the control but leaves disposal to whoever owns it.
          this.Close();  
        }

        /// <summary>
        /// Matches dataItem_PropertyChanged's parameters, so the dispatcher can re-invoke the
        /// handler with the original sender and event arguments.
        /// </summary>
        private delegate void dataItem_PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);
     }
}
