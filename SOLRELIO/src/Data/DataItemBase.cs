using System;
using System.ComponentModel;
using System.Linq;
using SOLRELIO.Client;
using System.Xml.Serialization;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Represents an base class for any data item instance.
    /// </summary>
    public abstract class DataItemBase : SOLRELIOBase
    {
        #region Fields     

        /// <summary>This class contains the device information like device type, special characters etc.</summary>
        protected IDevice _Device;

        /// <summary> This event gets invoked when the value gets changed by the user</summary>
        private DataItemEventArgs.DataItemValueChangedEventDelegate _UserChangedDataItem;

        /// <summary> This event gets invoked when the value gets changed by the device values</summary>
        private DataItemEventArgs.DataItemValueChangedEventDelegate _DeviceValueChanged;

        /// <summary>This event gets invoked when the read completed. It has been used to fill the 
        /// unit based on the enum value.</summary>
        private DataItemEventArgs.DataItemReadEventDelegate _ReadCompleted;

        /// <summary>Device value for the dataitem</summary>
        protected object _DeviceValue;

        /// <summary> User Changed value</summary>
        protected object _UserValue;

        /// <summary> Checked property</summary>
        protected bool _IsChecked;

        /// <summary> IsHot property</summary>
        protected bool _IsHot;

        /// <summary> IsTextChanged property </summary>
        protected bool _TextChangeNotify;

        /// <summary> high light property</summary>
        private bool _isHighlight;

        /// <summary> InValid data property</summary>
        protected bool _IsInvalidData;

        /// <summary> Dynamic data property</summary>
        protected bool _IsDynamicData;

        /// <summary> UserValue property</summary>
        protected bool _IsUserValue;

        /// <summary> String provider from the client, can be used to create a localized value </summary>
        protected IResourceProvider _ResourceProvider
        {
            get
            {
                return _Device.ResourceProvider;
            }
        }
        #endregion
        #region Delegates

        /// <summary>
        /// Event delegate for UserChangedDataItem
        /// </summary>
        public event DataItemEventArgs.DataItemValueChangedEventDelegate UserChangedDataItem
        {
            add
            {
                _UserChangedDataItem += value;
            }
            remove
            {
                _UserChangedDataItem -= value;
            }
        }

        /// <summary>
        /// Event delegate for DeviceValueChanged
        /// </summary>
        public event DataItemEventArgs.DataItemValueChangedEventDelegate DeviceValueChanged
        {
            add
            {
                _DeviceValueChanged += value;
            }
            remove
            {
                _DeviceValueChanged -= value;
            }
        }

        /// <summary>
        /// Event delegate for ReadCompleted
        /// </summary>
        public event DataItemEventArgs.DataItemReadEventDelegate ReadCompleted
        {
            add
            {
                _ReadCompleted += value;
            }
            remove
            {
                _ReadCompleted -= value;
            }
        }
        #endregion

        #region Properties (Exposed)

        private IOStatus _Status = IOStatus.Good;

        protected bool _IsVisible = true;
        private string _label = string.Empty;

        /// <summary>_IsEnabled defaulted to true</summary>
        protected bool _IsEnabled = true;

        /// <summary>
        /// DataItemBase Constructor
        /// </summary>
        /// <param name="dataItemDefinition">VariableDefinition Instance</param>
        /// <param name="device">IDevice Instance</param>
        /// <param name="stringProvider">IResourceProvider Instance</param>
        public DataItemBase(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(logger)
        {
            _Logger = logger;
            Definition = dataItemDefinition;
            _Device = device;
            // Subscribes to language changes on the device's provider; Dispose removes it. The
            // device and its provider must be non-null here, and the stringProvider argument is
            // not used.
            _Device.ResourceProvider.LanguageChanged += OnCultureChanged;
        }

        public virtual void OnCultureChanged(string culture)
        {

        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// OnDeviceValueChanged (event)
        /// </summary>
        /// <param name="sender">an DataItemBase object</param>
        /// <param name="e">Event Argument</param>
        protected void OnDeviceValueChanged(object sender, DataItemEventArgs e)
        {
            if (_DeviceValueChanged != null)
            {
                _DeviceValueChanged(this, e);
            }
        }

        /// <summary>
        /// OnReadCompleted (event)
        /// </summary>
        /// <param name="sender">an DataItemBase object</param>
        /// <param name="e">Event Argument</param>
        protected void OnReadCompleted(object sender, DataItemEventArgs e)
        {
            if (_ReadCompleted != null)
            {
                _ReadCompleted(this, e);
            }
        }

        /// <summary>
        /// OnUserValueChanged (event)
        /// </summary>
        /// <param name="sender">an DataItemBase object</param>
        /// <param name="e">Event Argument</param>
        protected void OnUserValueChanged(object sender, DataItemEventArgs e)
        {
            if (_UserChangedDataItem != null)
            {
                _UserChangedDataItem(this, e);
            }
        }

        #endregion  

        #region Properties(Readonly)

        /// <summary>
        /// property for dataitem definition
        /// </summary>
        public VariableDefinition Definition { get; protected set; }

        /// <summary>
        /// property indicates whether this dataitem coming from the device or not
        /// </summary>
        public bool IsDeviceItem
        {
            get
            {
                // Any source other than "Application" or "Screen" counts as a device item,
                // including a null or unknown source.
                if (Definition.Source == "Device" || Definition.Source != "Application" && Definition.Source != "Screen")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// property indicates whether this dataitem is stored as static or not
        /// </summary>
        public bool IsStaticItem
        {
            get
            {
                if (Definition.StorageType == "Static")
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region Properties(Exposed)

        /// <summary>
        /// put and get the device value to this dataitem
        /// </summary>
        public object DeviceValue
        {
            get { return _DeviceValue; }
            set
            {
                _DeviceValue = value;
                OnPropertyChanged("DeviceValue");
            }
        }

        /// <summary>
        /// get and put the value dataitem
        /// </summary>
        public object Value
        {
            get { return _UserValue; }
            set
            {
                try
                {
                    // A throwing SetValue is logged and clears the user value instead of passing
                    // the exception to the caller.
                    SetValue(value);
                }
                catch (Exception ex)
                {
                    _Logger.Error("Terminal Image Could not found" + ex);
                    _UserValue = null;
                }

            }
        }

        /// <summary> It marks this item as a selected item</summary>
        public bool Checked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("Checked");
            }
        }

        /// <summary> Represents the status of the item. </summary>
        public SOLRELIO.Core.IOStatus Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Indicates whether this item is hot or not
        /// </summary>
        public bool IsHot
        {
            // Status follows three flags. While hot it shows Edit, or Error if the data is
            // invalid. When not hot it shows OnDynamicRead for dynamic data, otherwise Good.
            get { return _IsHot; }
            set
            {
                _IsHot = value;
                OnPropertyChanged("IsHot");
                if (value)
                {
                    if (!_IsInvalidData)
                    {
                        Status = IOStatus.Edit;
                    }
                    else
                    {
                        Status = IOStatus.Error;
                    }
                }
                else
                {
                    if (_IsDynamicData)
                    {
                        Status = IOStatus.OnDynamicRead;
                    }
                    else
                    {
                        Status = IOStatus.Good;
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether this item has an invalid data
        /// </summary>
        public bool IsInvalidData
        {
            get { return _IsInvalidData; }
            set
            {
                _IsInvalidData = value;
                OnPropertyChanged("IsInvalidData");
                // Invalid data always shows Error. Once cleared, it falls back to Edit if hot,
                // otherwise Good; the dynamic flag is not checked here.
                if (value)
                {
                    Status = IOStatus.Error;
                }
                else
                {
                    if (_IsHot)
                    {
                        Status = IOStatus.Edit;
                    }
                    else
                    {
                        Status = IOStatus.Good;
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether this item is a dynamic data/not
        /// </summary>
        public bool IsDynamicData
        {
            get { return _IsDynamicData; }
            set
            {
                _IsDynamicData = value;
                OnPropertyChanged("IsDynamicData");
                // Clearing the dynamic flag sets Good whatever the hot and invalid flags are.
                if (value)
                {
                    if (!_IsInvalidData)
                    {
                        Status = IOStatus.OnDynamicRead;
                    }
                    else
                    {
                        Status = IOStatus.Error;
                    }
                }
                else
                {
                    Status = IOStatus.Good;
                }
            }
        }

        /// <summary>
        /// Visible property
        /// </summary>
        public bool Visible
        {
            get { return _IsVisible; }
            set
            {
                _IsVisible = value;
                OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Enabled property
        /// </summary>
        public bool Enabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Same as the Definition.Name
        /// </summary>
        public string Name
        {
            get
            {
                if (Definition != null && !string.IsNullOrEmpty(Definition.Name))
                {
                    return Definition.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// IsHighlight property
        /// </summary>
        public bool IsHighlight
        {
            get { return _isHighlight; }
            set
            {
                _isHighlight = value;
                // Raises "IsHighlight", so bindings to this property refresh.
                OnPropertyChanged("IsHighlight");
            }
        }

        /// <summary>
        /// property Label property
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary> IsUserValue property </summary>
        public bool IsUserValue
        {
            get { return _IsUserValue; }
            set
            {
                _IsUserValue = value;
                OnPropertyChanged("IsUserValue");
            }
        }
        #endregion

        #region Method Implementation
        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Exceptions from handlers are logged and swallowed, so one failing subscriber does
            // not break the setter that raised the event.
            try
            {
                if (_PropertyChanged != null)
                {
                    _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Property changed" + ex);
            }
        }

        /// <summary>
        /// This methode converts the related items to a dataitem collection
        /// </summary>
        /// <returns></returns>
        public virtual ItemCollection GetRelatedDataItems()
        {
            // Builds read requests by name only, one per child of the "RelatedItems" group. A
            // missing group or missing children gives an empty collection, never null.
            ItemCollection relative = new ItemCollection();
            if (!Definition.ContainsElement("RelatedItems"))
            {
                return relative;
            }
            GroupDefinition groupDef = Definition.GetElement("RelatedItems") as GroupDefinition;
            if (groupDef == null || groupDef.Children == null)
            {
                return relative;
            }

            foreach (GroupItemDefinition groupItem in groupDef.Children)
            {
                Item itemToBeRead = new Item();
                itemToBeRead.Name = groupItem.Name;
                relative.Add(itemToBeRead);
            }
            return relative;
        }

        public virtual void UpdateRelatedItem(ItemValueResult itemValueResult) { }

        public virtual void SetValue(object value)
        {
            _UserValue = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the culture handler before the device is dropped, so a disposed item no
                // longer receives language changes.
                if (_Device != null)
                {
                    if(_Device.ResourceProvider != null)
                    _Device.ResourceProvider.LanguageChanged -= OnCultureChanged;
                }
                _Device = null;
                Definition = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
