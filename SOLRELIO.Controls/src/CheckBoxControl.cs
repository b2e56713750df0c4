/*
 * Binds a WPF check box to a shared DataItem in both directions and marks the item "hot" when the
 * user's choice differs from the device value. Initialize fetches the DataItem from the controller
 * and applies the definition's label, size, margin and enablement. It then subscribes to the
 * item's PropertyChanged and makes the item the DataContext. User clicks raise Checked or
 * Unchecked, which OnDataChanged turns into the item's user value, Checked flag and IsHot state.
 * Item changes from other threads come back through the Dispatcher into ProcessPropertyChanged,
 * which updates the box, while SetDataItemChecked and SetDataItemEnabled let callers on any thread
 * drive both the box and the item.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Localization;
using SOLRELIO.Common;
using System.Windows.Threading;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for Checkbox.xaml
    /// </summary>
    public partial class CheckBoxControl : DataControl
    {
        public IDPIContainer Container { get; set; }

        public bool DefaultValue { get; set; }

        #region constructor
        /// <summary>
        /// The Checked and Unchecked handlers are attached here, before Initialize, so every later
        /// IsChecked change goes through OnDataChanged, including the default applied in
        /// Initialize.
        /// </summary>
        public CheckBoxControl()
        {
            InitializeComponent();
            CheckBox.PreviewMouseMove += new MouseEventHandler(checkbox_PreviewMouseMove);
            CheckBox.Checked += SOLRELIOCheckBox_Checked;
            CheckBox.Unchecked += SOLRELIOCheckBox_Unchecked;
        }

        void checkbox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            
        }
        #endregion
        #region Events
        void SOLRELIOCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        void SOLRELIOCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }
        #endregion Events

        #region IControl
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            Content = Device.ResourceProvider.GetString(Definition.Label);
        }

        #endregion IControl

        /// <summary>
        /// Delegate types that let SetDataItemChecked and SetDataItemEnabled re-invoke themselves
        /// on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private delegate void SetDataItemCheckedDelegate(Boolean value);

        private delegate void SetDataItemEnabledDelegate(bool value);

        #region public methods
        public DataItem DataItem { get; set; }
       

        #endregion public methods
        #region generic methods

        void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Dispatcher needed, since the update of value won't be on UI thread.
            try
            {
                // Invoke is synchronous, so the raising thread waits until the box is updated; an
                // exception thrown by ProcessPropertyChanged on the UI thread is rethrown here and
                // logged instead of reaching the item.
                Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }
        }

        void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataItem di = sender as DataItem;
            if (di == null)
            {
                return;
            }
            // The sender only decides whether to go on; the value read below comes from this
            // control's own DataItem property, which Initialize set to the same item it subscribed
            // to.
            if (e.PropertyName == "Value")
            {
                // A null Value leaves the box unchanged. Convert.ToBoolean accepts a bool, a
                // number or the strings "True"/"False", and throws on anything else. Setting
                // IsChecked raises Checked or Unchecked only when the state actually changes, so
                // OnDataChanged then recomputes IsHot.
                if (DataItem.Value != null)
                {
                    DataItem.Checked = Convert.ToBoolean(DataItem.Value);
                    CheckBox.IsChecked = DataItem.Checked;
                }
            }

            // An IsHot change re-reads the item's visibility into this control's Visible.
            if (e.PropertyName == "IsHot")
            {

                Visible = di.Visible;
                var ishot = DataItem.IsHot;

            }
        }

        /// <summary>
        /// Removing freshly created delegates works because delegates compare equal by target and
        /// method.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                CheckBox.PreviewMouseMove -= new MouseEventHandler(checkbox_PreviewMouseMove);
                CheckBox.Checked -= SOLRELIOCheckBox_Checked;
                CheckBox.Unchecked -= SOLRELIOCheckBox_Unchecked;
            }
            base.Dispose(disposable);
        }

        /// <summary>
        /// Setting IsChecked first raises Checked or Unchecked when the state changes, so
        /// OnDataChanged runs against the previous DeviceValue; the following lines then make
        /// Checked, Value and DeviceValue all equal to value.
        /// </summary>
        public void SetDataItemChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                CheckBox.IsChecked = value;
                DataItem.Checked = value;
                DataItem.Value = value;
                DataItem.DeviceValue =  value;
            }
            else
            {
                // From another thread the call is marshalled and repeated on the UI thread, and
                // the caller blocks until it has finished.
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemCheckedDelegate(SetDataItemChecked), value);
            }
        }

        /// <summary>
        /// Same thread pattern as SetDataItemChecked; only the box and the item's Enabled flag
        /// change.
        /// </summary>
        public void SetDataItemEnabled(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                CheckBox.IsEnabled = value;
                DataItem.Enabled = value;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemEnabledDelegate(SetDataItemEnabled), value);
            }
        }

        public override void Initialize()
        {
            
            // Initialize expects Definition, Controller and Device to be set, and Definition to be
            // a CheckBoxDefinition, since its Margin is read below without a null check.
            DataItem = Controller.GetOrCreateBindableDataItem(Definition.DataItem);
            CheckBox.Content = Device.ResourceProvider.GetString(Definition.Label);
           
            if (Definition.IsDefault)
            {
                // If DataContext is not yet a DataItem here, the Checked event this raises finds
                // no item in OnDataChanged and changes nothing.
                CheckBox.IsChecked = true;
            }
            if (Definition.Width != -1)
            {
                this.Width = (double)Definition.Width;
            }
            CheckBoxDefinition checkBoxDefinition = Definition as CheckBoxDefinition;
            
            if (!String.IsNullOrWhiteSpace(checkBoxDefinition.Margin))
            {
                string[] strings = checkBoxDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                this.Margin = new Thickness(Convert.ToDouble(strings[0]), Convert.ToDouble(strings[1]), Convert.ToDouble(strings[2]), Convert.ToDouble(strings[3]));
            }
            
            DataItem.PropertyChanged +=new PropertyChangedEventHandler(DataItem_PropertyChanged);
            CheckBox.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            if (!string.IsNullOrWhiteSpace(Definition.IncludeIf) && !Device.IsFeatureSetMatch(Definition.IncludeIf))
            {
                // Disabling the control itself matters because the box's own IsEnabled is
                // reassigned from Definition.Enabled just below; WPF keeps children of a disabled
                // element disabled, so the box stays unusable.
                IsEnabled = false;
                CheckBox.IsEnabled = false;
            }

            CheckBox.IsEnabled = Definition.Enabled;
            // From here on OnDataChanged finds the item through DataContext.
            DataContext = DataItem;

            Device.ResourceProvider.LanguageChanged += OnCultureChanged; 
        }

        private void OnDataChanged()
        {
            
            DataItem item = DataContext as DataItem;
            if (item != null)
            {
                // IsChecked.Value needs a non-null IsChecked, which holds while the box is not in
                // its indeterminate state.
                item.SetUserValue( CheckBox.IsChecked.Value);
                item.Checked = CheckBox.IsChecked.Value;
                CheckBoxDefinition checkbox = Definition as CheckBoxDefinition;

                // Without a device value there is nothing to compare against, so IsHot keeps its
                // previous state.
                if (DataItem.DeviceValue == null)
                {
                    return;
                }
                    // With AutoWrite off and the definition not a default, IsHot records whether
                    // Value and DeviceValue differ as booleans. For example, DeviceValue "True"
                    // with Value false sets IsHot, and a matching pair clears it. Every other case
                    // always clears IsHot. item and DataItem are normally the same object, both
                    // assigned in Initialize.
                    if (!checkbox.AutoWrite && !Definition.IsDefault)
                    {
                        if (Convert.ToBoolean(DataItem.DeviceValue) != Convert.ToBoolean(DataItem.Value))
                        {
                            item.IsHot = true;
                            DataItem.IsHot = true;
                        }
                        else {
                            item.IsHot = false;
                            DataItem.IsHot = false;
                        }
                    }
                    else
                    {
                        item.IsHot = false;
                        DataItem.IsHot = false;
                    }
                }
            }
        #endregion generic methods
    }
}
