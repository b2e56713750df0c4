/*
 * Shows one enumeration variable as a set of radio buttons, one per enum item, and keeps them in
 * step with the device. Initialize reads the device value once and marks the matching button
 * definition as the default. Afterwards, every Value change of DataItem, and every click on a
 * button image, looks the buttons up through the Controller and attaches their handlers again. It
 * also marks a checked button that equals the device value as unchanged. Checking a button either
 * writes the enum value at once or holds it as a pending user value on DataItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Windows.Controls.Primitives;
using SOLRELIO.Core;
using SOLRELIO.Client;
using System.ComponentModel;
using StatusCode = SOLRELIO.Common.StatusCode;
using System.Windows.Markup;

namespace SOLRELIO.Controls
{
    public partial class WaveRadioButtonOptionSet : DataControl
    {
        #region Fields
        /// <summary>
        /// Replaced on every GetEnumDataItem call and disposed in Dispose.
        /// </summary>
        private EnumerationDefinition EnumdataItem;
        #endregion

        #region Construcor
        public WaveRadioButtonOptionSet()
        {
            InitializeComponent();
        }
        #endregion

        #region Implementation

        #region Initialize
        /// <summary>
        /// Reads the current device value synchronously, then marks as default only the radio
        /// button whose enum value matches it.
        /// </summary>
        public override void Initialize()
        {
            // base.Initialize runs first. DataItem is inherited, and when it is null the control
            // wires nothing and reads nothing.
            base.Initialize();

            if (DataItem == null)
                return;

            // Only Value changes are acted on. The subscription is removed again in Dispose.
            DataItem.PropertyChanged += DataItem_PropertyChanged;
            // A one-item synchronous read of the variable named by Definition.Name. The
            // diagnostics are not looked at.
            var items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item(Definition.Name));
            DiagnosticInfoCollection diag = null;
            ItemValueResultCollection results = Device.ReadSync(new OperationContext(), items, out diag);
            // Convert.ToInt16 overflows for device values outside -32768..32767, and throws if the
            // name is missing from the results.
            int RecentTmpScale = Convert.ToInt16(results[Definition.Name].Value);
            EnumdataItem = GetEnumDataItem();
            if (EnumdataItem != null)
            {
                EnumItemDefinition enumItemDefinition;
                RadioButtonDefinition radioButtonDefinition;
                // Enum items with no radio button definition of the same name are skipped.
                for (int i = 0; i <= EnumdataItem.Children.Count - 1; i++)
                {
                    // The cast assumes every child of the enumeration is an EnumItemDefinition.
                    enumItemDefinition = (EnumItemDefinition)EnumdataItem.Children[i];
                    radioButtonDefinition = Definition.GetElement(enumItemDefinition.Name) as RadioButtonDefinition;
                    if (radioButtonDefinition != null)
                    {
                        // The value is looked up by the radio button's name, which equals the enum
                        // item's name found in the line above.
                        int itemValue = EnumdataItem.GetItemValue(radioButtonDefinition.Name);
                        // Example: device value 2 with items A = 1 and B = 2 gives B IsDefault
                        // true and A IsDefault false. Every matched definition is overwritten, so
                        // at most one value wins.
                        if (RecentTmpScale == itemValue)
                        {
                            radioButtonDefinition.IsDefault = true;
                        }
                        else
                        {
                            radioButtonDefinition.IsDefault = false;
                        }
                    }
                }
            }            
        }
        //Dispose

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Unsubscribes before the enumeration is released and before base.Dispose, so no
                // late Value change reaches a disposed control.
                if (DataItem != null) DataItem.PropertyChanged -= DataItem_PropertyChanged;
                if (EnumdataItem != null)
                {
                    EnumdataItem.Dispose();
                    EnumdataItem = null;
                }
            }
            base.Dispose(disposable);
        }

        #endregion

        #region Events

        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if (e.PropertyName == "Value")
            {
                UpdateBackGroudandStatusonValueChanged();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A click on a button's image re-runs the same refresh as a Value change.
        /// </summary>
        private void image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UpdateBackGroudandStatusonValueChanged();
        }

        /// <summary>
        /// Handlers are detached before being attached, so repeated calls never stack duplicate
        /// subscriptions on the same button.
        /// </summary>
        private void UpdateBackGroudandStatusonValueChanged()
        {
            // The enumeration is fetched again each time. When it is null nothing is refreshed and
            // no handlers are attached.
            EnumdataItem = GetEnumDataItem();
            if (EnumdataItem != null)
            {
                EnumItemDefinition enumItemDefinition;
                for (int i = 0; i <= EnumdataItem.Children.Count - 1; i++)
                {
                    enumItemDefinition = (EnumItemDefinition)EnumdataItem.Children[i];
                    // Each button is found through the Controller by its enum item name. Controls
                    // that are not SOLRELIORadioButton are skipped.
                    var cont = Controller.GetControl(enumItemDefinition.Name);
                    var radioButtoncontrol = cont as SOLRELIORadioButton;
                    if (radioButtoncontrol != null)
                    {
                        radioButtoncontrol.radiobutton.Checked -= radiobutton_Checked;
                        radioButtoncontrol.radiobutton.Unchecked -= radiobutton_Unchecked;
                        radioButtoncontrol.image.MouseUp -= image_MouseUp;
                        radioButtoncontrol.radiobutton.Checked += radiobutton_Checked;
                        radioButtoncontrol.radiobutton.Unchecked += radiobutton_Unchecked;
                        radioButtoncontrol.image.MouseUp += image_MouseUp;
                        int itemValue = EnumdataItem.GetItemValue(radioButtoncontrol.Definition.Name);


                        // Only the checked button that already equals the device value is shown as
                        // unchanged (not writable).
                        if ((DataItem.DeviceValue != null) && (Convert.ToInt32(DataItem.DeviceValue) == itemValue && radioButtoncontrol.IsChecked()))
                        {
                            // Example: device value 2 with the button for item 2 checked clears
                            // its background and sets its icon to NotWritable. The other buttons
                            // are left as they are.
                            radioButtoncontrol.SetBackgroundempty();
                            radioButtoncontrol.SetStatusIcon(IOStatus.NotWritable);
                        }
                    }
                }
            }
        }

        private void radiobutton_Unchecked(object sender, RoutedEventArgs e)
        {

            // The button control is found by the inner RadioButton's Name, so that name must equal
            // the control's name in the Controller.
            var rbtn = sender as RadioButton;
            if (rbtn != null)
            {
                var cont = Controller.GetControl(rbtn.Name);
                var radioButtonControl = cont as SOLRELIORadioButton;
                if (radioButtonControl != null)
                {
                    // The button control is told it is no longer checked and shows NotWritable.
                    radioButtonControl.RadioButtonChecked(false);
                    radioButtonControl.SetStatusIcon(IOStatus.NotWritable);
                }
            }
        }


        /// <summary>
        /// When the chosen value differs from the device value, it is written at once if either
        /// definition has AutoWrite. Otherwise it is held as a pending (hot) user value until
        /// written.
        /// </summary>
        private void radiobutton_Checked(object sender, RoutedEventArgs e)
        {
            var rbtn = sender as RadioButton;
            if (rbtn == null)
                return;
            // The lookup goes by the inner button's Name. A missing control, or a missing
            // enumeration, makes the handler do nothing.
            var cont = Controller.GetControl(rbtn.Name);
            var radioButtonControl = cont as SOLRELIORadioButton;

            EnumdataItem = GetEnumDataItem();
            int itemValue = 0;
            if (EnumdataItem != null && radioButtonControl != null)
            {
                itemValue = EnumdataItem.GetItemValue(radioButtonControl.Definition.Name);
                // A null DeviceValue converts to 0, so an enum item with value 0 then counts as
                // matching the device.
                if (Convert.ToInt32(DataItem.DeviceValue) != itemValue)
                {
                    // Example: device value 1 and the button for value 3 checked. With AutoWrite
                    // on either definition, 3 is written at once. Otherwise 3 becomes DataItem's
                    // user value and DataItem is marked hot.
                    if ((radioButtonControl.Definition.AutoWrite) || (Definition.AutoWrite))
                    {
                        var item = new ItemValueCollection();
                        item.Add(new ItemValue(Definition.Name, itemValue));
                        // The value is written to this control's own variable (Definition.Name),
                        // not to one per button, through the Controller's asynchronous IO.
                        Controller.AsyncIO.WriteAsync(new OperationContext(), item, delegate(WriteResponse writeResponse) { if (StatusCode.IsGood(writeResponse.Status)) { } });

                    }
                    else
                    {
                        DataItem.SetUserValue(itemValue);
                        DataItem.IsHot = true;
                        radioButtonControl.SetDataItemChecked(true);
                    }
                    // Both branches mark the button as Writable while its value differs from the
                    // device.
                    radioButtonControl.SetStatusIcon(IOStatus.Writable);
                }
                else
                {
                    // Choosing the device's own value again resets the user value. It clears the
                    // pending state on both DataItem and the button's DataItem, so nothing is left
                    // to write.
                    DataItem.SetUserValue(itemValue);
                    radioButtonControl.SetBackgroundempty();
                    radioButtonControl.DataItem.IsHot = false;
                    DataItem.IsHot = false;
                    radioButtonControl.SetStatusIcon(IOStatus.NotWritable);
                }
            }
        }

        /// <summary>
        /// Returns null when the variable or its enumeration is not found. Callers skip all work in
        /// that case.
        /// </summary>
        private SOLRELIO.Common.EnumerationDefinition GetEnumDataItem()
        {
            // The chain runs: Definition.Name gives the variable definition, its Enum name gives
            // the enumeration in the device's FDA configuration.
            if (Definition != null)
            {
                var definition = Controller.Device.GetVariableDefinition(Definition.Name);
                if (definition != null)
                {
                    var EnumDefinition = Controller.Device.FDADeviceConfiguration.GetEnumeration(definition.Enum);
                    if (EnumDefinition != null)
                    {
                        return EnumDefinition;
                    }
                }
            }
            return null;
        }


        #endregion
        #endregion

        #region IContainerControl Members

        public override void Close()
        {
            // The base control closes first, then this control is removed from the device.
            base.Close();
            Device.RemoveControl(this);
        }

        #endregion
    }
}
