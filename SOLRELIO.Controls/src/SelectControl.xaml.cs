using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for SelectControl.xaml
    /// </summary>
    public partial class SelectControl : DataControl
    {
        #region Private Utility Delegates


        /// <summary>
        /// These delegates let the public setters call themselves again on the UI thread through
        /// Dispatcher.Invoke when they are called from another thread.
        /// </summary>
        private delegate void SetWidthDelegate(int width);

        private delegate void SetCombotextDelegate(string text);

        private delegate void SetIsEditableDelegate(bool IsEditable);

        private delegate void SetStatusVisibilityDelegate(Visibility visibility);

        private delegate void StatusIconDelegate(Visibility visibility);

        #endregion
        #region Public Events

        /// <summary>
        /// Fires when a item in the Select Box is changed
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the selected item in this select box
        /// </summary>
        public object SelectedItem
        {
            get
            {
                // Returns the combo's own selection, which is null while nothing is selected.
                return Combo.SelectedItem;
            }
        }

        #endregion
        #region Data Values

        /// <summary>
        /// Allows the selector to dynamically change the style based on the value in the selected item
        /// </summary>
        private ComboBoxItemStyleSelector _TempStyleSelector = new ComboBoxItemStyleSelector();

        #endregion
        #region Constructors

        /// <summary>
        /// Standard Construcgtor
        /// </summary>
        public SelectControl()
        {
            InitializeComponent();
            // Plain is only the starting layout; Initialize later sets the layout that matches the
            // definition's type.
            ControlType = ControlStyle.Plain;
        }


        #endregion
        #region Public Methods

        /// <summary>
        /// Re-applies the labels when the culture changes.
        /// </summary>
        /// <param name="culture">The new culture.</param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();
        }

        /// <summary>
        /// Sets the Style Selector - creates a new item style selector for the current data item
        /// and hooks it to the ComboBox ItemContainerStyleSelector.
        /// </summary>
        protected void SetStyleSelector()
        {
            // A new selector instance is assigned each time, so the combo chooses item container
            // styles again against the data item's current IsHot state.
            _TempStyleSelector = new ComboBoxItemStyleSelector();
            _TempStyleSelector.DataItem = DataItem as EnumDataItem;
            _TempStyleSelector.Combo = Combo;
            Combo.ItemContainerStyleSelector = _TempStyleSelector;
        }

        #region Standard IDisposable Interface
        /// <summary>
        /// Override for the IDesposable interface used to clean up used resources usually
        /// through explicityly hanndling the Dispose() methdd_ but this function is called from 
        /// the destructor as well.
        /// </summary>
        /// <param name="disposable">Bool flag that determines whether the object is in a destructor or not</param>
        protected override void Dispose(bool disposable)
        {
            // Handlers are unhooked only on the explicit dispose path. The data item can outlive
            // this control, and its PropertyChanged subscription would otherwise keep the control
            // alive.
            if (disposable)
            {
                // first unhook the 3 events
                if (null != DataItem)
                    DataItem.PropertyChanged -= DataItem_PropertyChanged;

                //
                // Important to remove
                Combo.DropDownOpened -= Combo_DropDownOpened;
                Combo.DataContextChanged -= Combo_DataContextChanged;
                Combo.SelectionChanged -= Combo_SelectionChanged;
            }

            base.Dispose(disposable);
        }

        /// <summary>
        /// On Property Changed method_ this is the base workforce fo teh Dependency Properties system - attached in the 
        /// constructor of this class_ and since we have overridden teh metod_ we need to call the base onPropertyChanged
        /// to continue further propagation of teh propert events...
        /// </summary>
        /// <param name="e">the Event Arguments</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Translate Properties out to our XAML
            if ("Name" == e.Property.Name)
                if (null != Definition)
                    Definition.Name = e.NewValue as string;

            // ControlType is compared by its enum name, so these strings must match the
            // ControlStyle member names.
            if (e.NewValue != null && e.Property.Name == "ControlType")
            {
                if (e.NewValue.ToString() == "Plain")
                    Definition = Definition as SelectDefinition;

                if (e.NewValue.ToString() == "Wave")
                    Definition = Definition as WaveSelectDefinition;

                if (e.NewValue.ToString() == "Line")
                    Definition = Definition as LineSelectDefinition;
            }
        }

        /// <summary>
        /// Creates Control Definition
        /// </summary>
        /// <returns></returns>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition cd = null; ;

            // The definition subtype follows ControlType. The shared fields below are copied from
            // the control's current properties.
            switch (ControlType)
            {
                case ControlStyle.Line:
                    cd = new LineSelectDefinition();
                    break;

                case ControlStyle.Wave:
                    cd = new WaveSelectDefinition();
                    break;

                case ControlStyle.Plain:
                    cd = new SelectDefinition();
                    break;
            }


            cd.Name = ControlName;
            cd.Label = ControlLabel;
            cd.Enabled = Enabled;
            cd.Visible = Visible;

            return cd;
        }

        /// <summary>
        /// This method is overriden from the base class and applies the Control Type Property
        /// to the Component's Style selector_ thuis changing the way it looks.
        /// </summary>
        protected override void ApplyControlState()
        {
            // Each layout sets only the properties it lists. A value left by an earlier layout
            // stays in place, such as the label that Plain collapses.
            switch (ControlType)
            {
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;

                case ControlStyle.Line:
                    SetLineStyle();
                    break;

                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
            }
        }

        /// <summary>
        /// Sets the Width.
        /// </summary>
        /// <param name="width">The width.</param>
        public void SetWidth(int width)
        {
            // On the UI thread this runs directly. From any other thread it blocks until the
            // dispatcher has run the same call. Setting a width also collapses the status icon.
            if (this.Dispatcher.CheckAccess() == true)
            {
                Combo.Width = width;
                StatusIcon.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, //queue it up at normal priority
                new SetWidthDelegate(SetWidth), width);
            }
        }

        /// <summary>
        /// Sets the Visibility of Status Icon.
        /// </summary>
        /// <param name="visibility">status visibility of the control</param>
        public void StatusIconVisibility(Visibility visibility)
        {
            // This follows the same synchronous dispatch as SetWidth, so a caller on a background
            // thread waits for the UI thread.
            if (Dispatcher.CheckAccess())
            {
                StatusIcon.Visibility = visibility;
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new StatusIconDelegate(StatusIconVisibility), visibility);
            }
        }
        /// <summary>
        /// Sets the Combobox text
        /// </summary>
        /// <param name="text">The combotext.</param>
        public void Combotext(string text)
        {
            if (this.Dispatcher.CheckAccess())
                Combo.Text = text;
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new SetCombotextDelegate(Combotext), text);
            }

        }
        /// <summary>
        /// The text of the Combobox, read on the UI thread.
        /// </summary>
        public string GetComboText()
        {
            return this.Dispatcher.CheckAccess() ? Combo.Text : (string)this.Dispatcher.Invoke(new Func<string>(GetComboText));
        }
        /// <summary>
        /// Makes the Combobox Editable.
        /// </summary>
        /// <param name="IsEditable">Editable.</param>
        public void SetEditable(bool IsEditable)
        {
            if (this.Dispatcher.CheckAccess())
                Combo.IsReadOnly = !IsEditable;

            else
            {
                //call the same method, but do it via the UI thread
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new SetIsEditableDelegate(SetEditable), IsEditable);
            }
        }

        /// <summary>
        /// base class overriden so that we can hook up the events needed to call Device.UpddateGUI
        /// </summary>
        public override void Initialize()
        {
            // run the base class initialize
            base.Initialize();

            // The enabled state is applied before the null DataItem check, so a control without
            // data still reflects the definition's enabled flag.
            Enabled = Definition.Enabled;

            Combo.IsEnabled = Definition.Enabled;


            // making sure _control_ has been intialized
            if (null == DataItem)
                return;

            // apply default style selector 
            SetStyleSelector();

            // The description is a resource key. Its translated text becomes the tooltip and is
            // also passed to the controller's help display.
            if (!string.IsNullOrEmpty(Definition.Description))
            {
                Combo.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
            }

            // listen to the Data Control's property changed event because we have a hook up for autowrite
            // property...
            DataItem.PropertyChanged += DataItem_PropertyChanged;

          
            // Margin must be four comma-separated numbers in left, top, right, bottom order,
            // parsed with the current culture. "4,0,4,0" gives 4 left and right and 0 top and
            // bottom. Fewer than four parts throws.
            if (!String.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] tempMArgin = Definition.Margin.Split(',');

                this.Margin = new Thickness(Convert.ToDouble(tempMArgin[0]), Convert.ToDouble(tempMArgin[1]), Convert.ToDouble(tempMArgin[2]), Convert.ToDouble(tempMArgin[3]));
            }

            // parse and apply new type stuff..
            if (Definition is WaveSelectDefinition)
                ControlType = ControlStyle.Wave;
            else if (Definition is LineSelectDefinition)
                ControlType = ControlStyle.Line;
            else if (Definition is SelectDefinition)
                ControlType = ControlStyle.Plain;
            // A width of -1 means not set. The type checks above must run first because the Plain
            // fallback below reads ControlType. Plain with -1 ends at 110, Wave or Line with -1
            // ends at 200, and an explicit width is kept.
            if (Definition.Width != -1)
            {
                Combo.Width = Definition.Width;
            }
            else
            {
                Combo.Width = 200;
            }

            if ((ControlType == ControlStyle.Plain) && (Definition.Width == -1))
            {
                Combo.Width = 110;
            }


            //Set the DataContext tot his class so we can easily bind// this allows us to bind to 
            //any property of this class from the xaml - good for things like this control_ where 
            //the Label has to be set in the xaml but gound in this class
            DataContext = this;

            Combo.TabIndex = Device.ControlFactory.GetTabOrder();
            Combo.IsTabStop = true;
        }

        /// <summary>
        /// Sets the Label Text
        /// </summary>
        protected override void ApplyLabels()
        {
            // The control's own label wins, and an empty one falls back to the data item
            // definition's label. Prefix and label are both resource keys, so prefix "P" and label
            // "L" give the text for "P", then the delimiter, then the text for "L".
            string label = !string.IsNullOrEmpty(Definition.Label) ? Definition.Label : (DataItem != null ? DataItem.Definition.Label : string.Empty);
            string combinelabel = string.Empty;
            if (!string.IsNullOrWhiteSpace(Definition.PrefixLabel))
            {
                combinelabel += Device.ResourceProvider.GetString(Definition.PrefixLabel);
                combinelabel += Definition.Delimiter;
            }
            combinelabel += Device.ResourceProvider.GetString(label);

            SetLabelText(combinelabel);
        }

        /// <summary>
        /// Sets the visibility of the control.
        /// </summary>
        /// <param name="visibility">status visibility of the control.</param>
        public void SetStatusVisibility(Visibility visibility)
        {
            if (Dispatcher.CheckAccess())
            {
                StatusIcon.Visibility = visibility;
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStatusVisibilityDelegate(SetStatusVisibility), visibility);
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }
       
        #endregion Public Methods
        #endregion


        #region Private Methods

        /// <summary>
        /// Sets the style of the  box to be Wave style
        /// </summary>
        private void SetWaveStyle()
        {
            // In the Wave layout the label spans columns 1 and 2 of row 0 at a fixed 180 width.
            // The icon and combo sit below it in row 2, columns 0 and 1, and row 1 stays empty.
            Label.Width = 180;
            Label.Margin = new Thickness(4, 0, 0, 0);
            Grid.SetColumn(Label, 1);
            Grid.SetRow(Label, 0);
            Grid.SetColumnSpan(Label, 2);

            if (StatusIcon.Visibility == Visibility.Visible)
            {
                Grid.SetColumn(StatusIcon, 0);
                Grid.SetRow(StatusIcon, 2);
            }

            else
            {
                Grid.SetColumn(StatusIcon, 0);
                Grid.SetRow(StatusIcon, 2);
            }

            Grid.SetColumn(Combo, 1);
            Grid.SetRow(Combo, 2);
        }

        /// <summary>
        /// Sets the style of the contro to be the Line style
        /// </summary>
        private void SetLineStyle()
        {
            // The Line layout puts label, icon and combo side by side in row 0, matching the
            // positions declared in the XAML.
            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);
            Grid.SetColumn(StatusIcon, 1);
            Grid.SetRow(StatusIcon, 0);
            Grid.SetColumn(Combo, 2);
            Grid.SetRow(Combo, 0);
        }


        /// <summary>
        /// Plain Select BOx style where the label is hidden and the Combo box 
        /// is large
        /// </summary>
        private void SetPlainStyle()
        {
            // The Plain layout hides the label, puts the icon in column 0 and lets the combo start
            // at column 1 and take the remaining width.
            Label.Visibility = Visibility.Collapsed;
            StatusIcon.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);

            Grid.SetColumn(Combo, 1);
            Grid.SetRow(Combo, 0);
            Grid.SetColumn(StatusIcon, 0);
            Grid.SetRow(StatusIcon, 0);
            Grid.SetColumnSpan(Combo, 3);
            Grid.SetRow(Combo, 0);
        }

        /// <summary>
        /// Reloads the enumeration items of the data item on the UI thread and selects the first one.
        /// </summary>
        public void RefereshEnumItems()
        {
            // This runs synchronously on the UI thread. The first item of the refreshed
            // enumeration becomes the value, so the refresh must produce at least one item.
            Dispatcher.Invoke(new Action(() =>
            {

                EnumDataItem EDI = DataItem as EnumDataItem;
                if (EDI != null)
                {
                    EDI.RemoveAllEnumItems();
                    EDI.RefreshEnumItems();
                    EDI.SetManualValue(EDI.Enumeration[0].Value, false);
                }
            }));
        }

        /// <summary>
        /// Colours the items of the combo box depending on whether they match the device value
        /// </summary>
        protected void UpdateComboItems()
        {
            // Containers exist only for items the combo has generated, normally once the drop-down
            // has opened. Items without a container are skipped and left uncoloured. Any exception
            // is logged and ends the loop.
            try
            {
                //ItemCollection items
                foreach (EnumItem item in Combo.Items)
                {
                    var text = item.Name;

                    ComboBoxItem container = Combo.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;

                    //if device value is not null then only Find Status...
                    if (container != null && DataItem.DeviceValue != null)
                    {
                        // The boolean comparison applies when the definition says bool or the
                        // device value reads true or false, and it ignores case. Device "1" or
                        // "true" matches items valued "true" or "1"; any other device value
                        // matches "false" or "0". Matches are white and the rest yellow. Other
                        // types compare the text exactly.
                        if (DataItem.Definition.DataType.ToLower() == "bool" || (DataItem.DeviceValue.ToString().ToLower()) == "true" || (DataItem.DeviceValue.ToString().ToLower() == "false"))
                        {
                            string boolvals = "false";
                            short boolshortvals = 0;
                            if ((DataItem.DeviceValue.ToString().ToLower() == "1") || (DataItem.DeviceValue.ToString().ToLower() == "true"))
                            {
                                boolvals = "true";
                                boolshortvals = 1;
                            }

                            if ((item.Value.ToString().ToLower() == boolvals.ToLower()) || (item.Value.ToString().ToLower() == boolshortvals.ToString().ToLower()))
                            {
                                container.Background = new SolidColorBrush(Colors.White);
                                // For dynamic definitions, finding the device's boolean value
                                // among the items switches the icon to the manual state.
                                if (this.Definition.IsDynamic)
                                    StatusIcon.SetStatus(IOStatus.ManualState);
                            }
                            else
                                container.Background = new SolidColorBrush(Colors.Yellow);
                        }
                        else if (item.Value.ToString() == DataItem.DeviceValue.ToString())
                            container.Background = new SolidColorBrush(Colors.White);
                        else
                            container.Background = new SolidColorBrush(Colors.Yellow);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error("failed to Update ComboBox", ex);
            }
        }

        /// <summary>
        /// Update Combo Box Item Source
        /// </summary>
        private void UpdateComboItemSource()
        {
            try
            {
                // Without a device value there is nothing to compare against, so the hot flag and
                // the item list are left as they are.
                if (DataItem.DeviceValue == null)
                    return;

                string Value = Combo.Text;

                // The text is compared trimmed, so " 5 " and "5" count as equal and clear IsHot.
                if ((DataItem.DeviceValue).ToString().Trim() == Combo.Text.Trim())
                {
                    DataItem.IsHot = false;
                }
                else
                {
                    DataItem.IsHot = true;
                }

                Combo.ForceCursor = true;

                EnumDataItem EDI = DataItem as EnumDataItem;
                
                if (EDI != null)
                {
                    // The typed text is written to the data item first. The list is then rebuilt
                    // from visible entries only, and the text captured at the start is put back
                    // because replacing ItemsSource can change what the combo shows.
                    EDI.SetDataItemValue(Value);
                    Combo.ItemsSource = EDI.Enumeration.Where(EI => EI.EnumItemDefinition.Visible == true).ToList();
                    Combo.Text = Value;
                    Combo.ForceCursor = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to Update Combox Item source in EditableSelectControl", ex);
            }
        }

        /// <summary>
        /// Sets the passed in Device Value.
        /// </summary>
        /// <param name="status">The status.</param>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);

            StatusIcon.SetStatus(status);
        }

        /// <summary>
        /// Processes the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender must be a DataItem and the definition must exist; other notifications are
            // ignored.
            DataItem viewModel = sender as DataItem;
            if (viewModel == null || Definition == null)
                return;

            // A default control with no selection gets the first item. Setting SelectedIndex
            // raises SelectionChanged at once, so IsHot is cleared afterwards to leave the default
            // pick unmarked.
            if (Combo.SelectedIndex < 0 && Definition.IsDefault)
            {
                Combo.SelectedIndex = 0;
                viewModel.IsHot = false;
            }
            // Status and Visible are applied directly. Every other property name, including
            // Enumeration and Value, rebuilds the style selector so item styles follow the new hot
            // state.
            switch (e.PropertyName)
            {
                case "Enumeration":
                    SetStyleSelector();
                    break;

                case "Status":
                    StatusIcon.SetStatus(viewModel.Status);
                    break;

                case "Value":
                    SetStyleSelector();
                    break;

                case "Visible":
                    Visible = viewModel.Visible;
                    break;

                default:
                    SetStyleSelector();
                    break;
            }
        }

        #endregion Private Methods

        #region Internal Events


        /// <summary>
        /// Passes the data item's property changes on to the UI thread.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            { 
                   // Invoke is synchronous, so the thread raising PropertyChanged waits until the
                   // UI thread has processed it. Exceptions from ProcessPropertyChanged come back
                   // through Invoke and are logged here.
                   this.Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
            } 
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Combo_s the selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection raises this event with no selected item and is ignored, so it
            // neither writes nor notifies subscribers.
            var combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            
            EnumItem theEnumItem = ((ComboBox)sender).SelectedItem as EnumItem;

            if (DataItem != null)
            {
                // The cast requires the data item to be an EnumDataItem. The user value is written
                // only when the pick differs from the current enum item, so a selection that
                // mirrors the data is not written back.
                EnumItem currentDataItem = ((EnumDataItem)DataItem).GetCurrentDataItem();

                if (theEnumItem != null && theEnumItem != currentDataItem) 
                    DataItem.SetUserValue(theEnumItem);


                // Picking the value the device already holds clears the hot flag.
                if (theEnumItem != null && DataItem.DeviceValue != null && DataItem.DeviceValue.ToString().Equals(theEnumItem.Value.ToString()) && DataItem.IsHot)
                    DataItem.IsHot = false;
            }

            // The icon follows this order: hot, then no data item, then dynamic (manual state, and
            // the item is flagged as dynamic data), then normal.
            if (DataItem != null && DataItem.IsHot)
                StatusIcon.SetStatus(IOStatus.HotState);
            else
                if (DataItem == null)
                    StatusIcon.SetStatus(IOStatus.NoState);
                else if (this.Definition.IsDynamic)
                {
                    StatusIcon.SetStatus(IOStatus.ManualState);
                    DataItem.IsDynamicData = true;
                }

                else
                    StatusIcon.SetStatus(IOStatus.Normal);

            UpdateComboItems();

            // should the Items be wwritten out to the serial port as they change???
            if ((Definition != null) && (Definition.AutoWrite))
            {
                // With AutoWrite the item is written at once. A failure from WriteItem is not
                // caught here and skips both the refresh and the SelectionChanged event, while
                // refresh failures are only logged. Subscribers are notified last, after any
                // write.
                Controller.WriteItem(DataItem);

                try
                {
                    Controller.RefreshAsync();
                }
                catch (Exception ex)
                {
                    Log.Error("Exception Captured", ex);
                }
            }

            // NOTIFY EVERYBODY!!!!!

            if (SelectionChanged != null)
                SelectionChanged(sender, e);
        }

        #endregion Internal Events

        #region Data Context Conversion and Notification Logic

        private void Combo_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This fires when Initialize sets DataContext to this control, because the combo
            // inherits it, so the item colours are first applied then.
            UpdateComboItems();
        }

        /// <summary>
        /// Combo_s the drop down opened.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void Combo_DropDownOpened(object sender, EventArgs e)
        {
            if (DataItem != null)
            {
               
                // When the item is neither hot nor tied to a device reading, its current value is
                // treated as the device value, so the current choice shows white and the others
                // yellow.
                if (DataItem.IsHot == false && DataItem.IsDeviceItem == false)
                {
                    
                        DataItem.DeviceValue = DataItem.Value;
                        SetStyleSelector();

                    
                   
            }


                UpdateComboItems();

                // Editable definitions also push the typed text into the data item and rebuild the
                // visible item list.
                if (DataItem.Definition.IsEditable)
                {
                    UpdateComboItemSource();
                }
            }

        }

        #endregion Data Context Conversion and Notification Logic
    }
}
