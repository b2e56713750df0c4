/*
 * Wraps a data source as a client device and keeps a name-keyed collection of variables, created
 * on demand, that mirrors every read result and every successful write. Feature rule expressions
 * on controls are indexed by feature name, so a change to a feature re-evaluates only the controls
 * that depend on it. Initialize loads configuration and then starts two loops that both end when
 * _Isstopped is set by Stop or Dispose. The first is a background worker that drains the
 * change-notification queue and periodically publishes the communication status; the second is a
 * thread that runs active, expired subscriptions. Formatters and validators are built by
 * reflection from configuration sections and looked up by name. Dispose sets the stop flag first
 * and then releases subscriptions, the worker, configuration, formatters, variables and the
 * controls in the rule indexes.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Configuration;
using SOLRELIO.Validators;
using SOLRELIO.Data;
using SOLRELIO.DataAccess;
using SOLRELIO.Network;
using SOLRELIO.Windows;
using SOLRELIO.UI;
using SOLRELIO.Localization;
using SOLRELIO.Feature;

using InversionOfControl;
using Wintellect.PowerCollections;
using System.Windows;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Adds variable mirroring, feature-driven control rules, interval subscriptions, formatters
    /// and validators on top of the network Device base, which supplies _DataSource, _Logger,
    /// FDADeviceConfiguration, ResourceProvider and the base Dispose.
    /// </summary>
    public class ClientFDADevice : SOLRELIO.Network.Device, IDevice, IDisposable
    {
         #region Fields

        /// <summary>
        /// Guarded by _VariableLock in GetOrCreateVariable and ShutDown. ShutDown and Dispose set
        /// it to null, after which HasVariable and GetVariable report nothing and AddVariable
        /// silently skips.
        /// </summary>
        private SOLRELIO.Data.VariableCollection _VariableCollection = new VariableCollection();
        private readonly object _VariableLock = new object();

        /// <summary>
        /// Volatile because both loops read it without a lock while Stop, Dispose and
        /// InitializeSubscriptionThread write it from other threads.
        /// </summary>
        protected volatile bool _Isstopped;

        private object _PriorityLock = new object();

        /// <summary>
        /// Maps each feature name found in a control's EnableIf expression to the controls that use
        /// it; a control whose expression names two features appears under both keys.
        /// </summary>
        private MultiDictionary<string, IControl> _EnableIfdictionary;

        /// <summary>
        /// Same index as _EnableIfdictionary, built from VisibleIf expressions.
        /// </summary>
        private MultiDictionary<string, IControl> _VisibleIfdictionary;

        /// <summary>
        /// Same index as _EnableIfdictionary, built from IncludeIf expressions; a match here also
        /// drives the control's Visible flag.
        /// </summary>
        private MultiDictionary<string, IControl> _IncludeIfdictionary;

        /// <summary>
        /// Raises FireValueChanged for queued variables through ReportProgress; it is created anew
        /// by each InitializeSubscriptionThread call.
        /// </summary>
        protected BackgroundWorker _VariableChangeNotifyWorker;

        /// <summary>
        /// Holds only subscriptions passed through AddSubscription or GetOrCreateSubscription; the
        /// subscription thread runs only what is in here. Adds, removes and bulk iteration lock
        /// _SubscriptionLock.
        /// </summary>
        private DeviceDataSubscriptionCollection _SubscriptionCollection;

        /// <summary>
        /// Keyed by formatter definition name; GetFormatter falls back to the "Generic" entry for
        /// unknown names.
        /// </summary>
        private Dictionary<string, SOLRELIO.Localization.IValueFormatter> _Formatters;

        private Dictionary<string, SOLRELIO.Validators.IValidator> _Validators;

        private object _SubscriptionLock = new object();

        protected IFeatureManager _FeatureManager;

        protected SOLRELIO.Core.IDPIApplication _Application;

        protected IConfigChangeManager _ConfigChangeManager;

        /// <summary>
        /// Public field backing the DeviceConfiguration property. It holds the UI configuration
        /// loaded by InitializeUIConfiguration, which is separate from the base
        /// FDADeviceConfiguration that variables, formatters and features use.
        /// </summary>
        public DeviceConfiguration _Deviceconfiguration;

        protected string _DeviceName;

        protected string _DeviceConfigurationPath;

        private int _Opmode;

        private int _Keepaliveinterval = 1000;

        private string _WidgetSetName = string.Empty;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Creates every collection up front so rule registration, subscriptions and variable
        /// lookups work before Initialize runs; nothing here touches configuration or starts
        /// threads.
        /// </summary>
        public ClientFDADevice(IDPIContainer container, IDataSource dataSource, ILogger logger ):base(container,dataSource,logger)
        {
            _Logger = logger; 
            this.WidgetCollection = new DeviceWidgetCollection();
            // The notify worker drains this queue one item per pass, so it must exist before
            // InitializeSubscriptionThread starts the worker.
            _PublishChangeNotificationQueue = new Queue<IVariable>();
            // The false argument tells the PowerCollections MultiDictionary not to keep duplicate
            // values under one key; RegisterControlWithRule also checks Contains before each Add.
            _EnableIfdictionary = new MultiDictionary<string, IControl>(false);
            _VisibleIfdictionary = new MultiDictionary<string, IControl>(false);
            _IncludeIfdictionary = new MultiDictionary<string, IControl>(false);
            _SubscriptionCollection = new DeviceDataSubscriptionCollection();
            _Formatters = new Dictionary<string, IValueFormatter>();
            _Validators = new Dictionary<string, IValidator>();
            _VariableCollection = new SOLRELIO.Data.VariableCollection();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Used by IsConditionValid; Dispose disposes it and sets it to null.
        /// </summary>
        public virtual SOLRELIO.Common.IConditionManager ConditionManager { get; set; }

        public virtual IFeatureManager FeatureManager
        {
            get { return _FeatureManager; }
            set { _FeatureManager = value; }
        }
        #endregion//Properties

        #region Visual Properties
        public object DeviceIcon { get; protected set;  }

        public object ConnectionTypeIcon { get; protected set; }
        #endregion

        #region Abstract Methods
        public virtual void CloseWidgetSet()
        {
        }

        public virtual void LaunchLauncher(string launcherName)
        { 
        }

        /// <summary>
        /// Passed by ref so an override can replace the collection as well as add status lines to
        /// it; the base version does nothing.
        /// </summary>
        public virtual void PrepareToMainWindowClose(ref ObservableCollection<string> statusCollection)
        {
        }
        #endregion /Abstract Methods

        #region Abstract Properties

        private string _DisplayName = string.Empty;

        /// <summary>
        /// The protected setter raises PropertyChanged through the base OnPropertyChanged, so bound
        /// UI updates when a subclass renames the device.
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            protected set 
            {
                _DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        #endregion//Abstract Properties

        #region Feature
        #endregion//Feature

        #region Main Functions

        /// <summary>
        /// Reads from the base FDADeviceConfiguration, not from the UI DeviceConfiguration held in
        /// _Deviceconfiguration.
        /// </summary>
        public SOLRELIO.Common.EnumerationDefinition GetEnumeration(String name)
        {
            return this.FDADeviceConfiguration.GetEnumeration(name);
        }

        /// <summary>
        /// Null until InitializeUIConfiguration runs and again after Dispose; DeviceInformation and
        /// GetSnippetDefinition dereference it without a null check.
        /// </summary>
        public DeviceConfiguration DeviceConfiguration
        { 
            get 
            { 
                return _Deviceconfiguration; 
            } set 
            { 
                _Deviceconfiguration = value; 
            } 
        }

        /// <summary>
        /// Read-only here; only a subclass can set it, through the protected _DeviceName field.
        /// </summary>
        public string DeviceName
        {
            get { return _DeviceName; }
        }

        public string DeviceConfigurationPath
        {
            get { return _DeviceConfigurationPath; }
            set { _DeviceConfigurationPath = value; }
        }

        public int OpMode
        {
            get { return _Opmode; }
            set { _Opmode = value; }
        }

        public int KeepAliveInterval
        {
            get { return _Keepaliveinterval; }
            set { _Keepaliveinterval = value; }
        }

        public string WidgetSetName
        {
            get { return _WidgetSetName; }
            set { _WidgetSetName = value; }
        }

        /// <summary>
        /// Counts registered subscriptions only; subscriptions from CreateSubscription are not
        /// counted until they are added.
        /// </summary>
        public int SubscriptionCount
        {
            get { return _SubscriptionCollection.Count; }
        }

        /// <summary>
        /// Two devices are equal when their DeviceID values match, whatever else differs; any other
        /// object type, or null, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ClientFDADevice temp = obj as ClientFDADevice;
            if (temp != null)
            {
                if (temp.DeviceID == DeviceID)
                    return true;
            }
            return false;
        }

        public void RemoveAllWidgets()
        {
            WidgetCollection.Clear();
        }

        /// <summary>
        /// Returns false when no feature manager is set, so every feature reads as disabled until
        /// InitializeFeatures or the FeatureManager setter provides one.
        /// </summary>
        public virtual bool IsFeatureEnabled(string name)
        {
            if (_FeatureManager != null)
            {
                return _FeatureManager.IsFeatureEnabled(name);
            }

            return false;
        }

        /// <summary>
        /// Without a feature manager every expression evaluates false, so RefreshControl would
        /// disable or hide every registered control.
        /// </summary>
        public virtual bool IsFeatureSetMatch(string expressionString)
        {
            if (_FeatureManager != null)
            {
                return _FeatureManager.IsFeatureSetMatch(expressionString);
            }

            return false;
        }

        /// <summary>
        /// Looks the name up in the "variableSection" of the base configuration. It returns null
        /// for an empty name, for a device with no configuration, for a missing section, or for an
        /// element that is not a VariableDefinition.
        /// </summary>
        public SOLRELIO.Common.VariableDefinition GetVariableDefinition(string name)
        {
            if (string.IsNullOrEmpty(name)) { return null; }

            if (_FDADeviceConfiguration == null) { return null; }

            SOLRELIO.Configuration.Section section =
                this.FDADeviceConfiguration.GetSection("variableSection");

            if (section == null)
                return null;

            IConfigurationElement definition =
                section.GetElement(name);

            if (definition == null || ! (definition is SOLRELIO.Common.VariableDefinition))
            {
                return null;
            }
            
            return definition as SOLRELIO.Common.VariableDefinition;
        }

        /// <summary>
        /// Converts the specified value to the specified type.
        /// </summary>
        /// <typeparam name="T">Type of the Conversion.</typeparam>
        /// <param name="sourceValue">Value to be converted.</param>
        /// <returns>Converted Value of specified type.</returns>
        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            // Convert.ChangeType throws for values it cannot convert; for example "abc" to int
            // gives FormatException and an object without IConvertible gives InvalidCastException.
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }

        /// <summary>
        /// Read the variable from the Device.
        /// </summary>
        /// <typeparam name="T">Type of the return value.</typeparam>
        /// <param name="itemName">Variable Name.</param>
        /// <returns>Value of the Item.</returns>
        public T ReadValue<T>(string itemName) where T : IConvertible
        {
            // Throws for a null or empty name before any device access.
            Guard.ArgumentNotNullOrEmptyString(itemName, "itemName");
            object value = null;

            // Goes through Read(string, out object), which also updates the mirrored variable for
            // this item.
            StatusCode statusCode = this.Read(itemName, out value);
            if (StatusCode.IsGood(statusCode) && value != null)
            {
                return ConvertTo<T>(value);
            }

            // A failed read or a null value yields zero converted to T: 0 for int, false for bool,
            // "0" for string. A failure therefore looks the same as a device value of zero.
            return ConvertTo<T>(0);
        }

        /// <summary>
        /// Checks whether the value in the Device for the specified item is equal to the value passed.
        /// </summary>
        /// <typeparam name="T">Type which should be IConvertible and CompareTo.</typeparam>
        /// <param name="itemName">Variable Name.</param>
        /// <param name="value">Value to be compared against the value in the Device.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public bool IsDeviceValueEqualsTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // Each comparison helper performs its own device read through ReadValue, so two calls
            // can see different device values. A failed read compares against zero.
            return (value.CompareTo(ReadValue<T>(itemName)) == 0);
        }

        /// <summary>
        /// Checks whether the value passed is Greater Than the value in the Device for the specified item.
        /// </summary>
        /// <typeparam name="T">Type which should be IConvertible and CompareTo.</typeparam>
        /// <param name="itemName">Variable Name.</param>
        /// <param name="value">Value to be compared against the value in the Device.</param>
        /// <returns>True if Greater Than, false otherwise.</returns>
        public bool IsDeviceValueGreaterThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // value.CompareTo(device) < 0 holds when the device value is larger. For example, a
            // device value of 10 and a passed value of 5 give true; a device value of 5 and a
            // passed value of 10 give false.
            return (value.CompareTo(ReadValue<T>(itemName)) < 0);
        }

        /// <summary>
        /// Checks whether the value passed is Lesser Than the value in the Device for the specified item.
        /// </summary>
        /// <typeparam name="T">Type which should be IConvertible and CompareTo.</typeparam>
        /// <param name="itemName">Variable Name.</param>
        /// <param name="value">Value to be compared against the value in the Device.</param>
        /// <returns>True if Lesser Than, false otherwise</returns>
        public bool IsDeviceValueLessorThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // value.CompareTo(device) > 0 holds when the device value is smaller. For example, a
            // device value of 3 and a passed value of 7 give true.
            return (value.CompareTo(ReadValue<T>(itemName)) > 0);
        }

        /// <summary>
        /// Checks whether the value passed is Greater Than or Equal to the value in the Device for the specified item.
        /// </summary>
        /// <typeparam name="T">Type which should be IConvertible and CompareTo.</typeparam>
        /// <param name="itemName">Variable Name.</param>
        /// <param name="value">Value to be compared against the value in the Device.</param>
        /// <returns>True if Greater Than or Equal to value, false otherwise.</returns>
        public bool IsDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is larger than or equal to value; for example 5 against 5
            // and 6 against 5 both give true.
            return (value.CompareTo(ReadValue<T>(itemName)) <= 0);
        }

        /// <summary>
        /// Checks whether the value passed is Lesser Than or Equal to the value in the Device for the specified item.
        /// </summary>
        /// <typeparam name="T">Type which should be IConvertible and CompareTo.</typeparam>
        /// <param name="itemName">Variable Name.</param>
        /// <param name="value">Value to be compared against the value in the Device.</param>
        /// <returns>True if Lesser Than or Equal to value, false otherwise.</returns>
        public bool IsDeviceValueLessorThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is smaller than or equal to value; for example 4 against
            // 5 gives true.
            return (value.CompareTo(ReadValue<T>(itemName)) >= 0);
        }

        /// <summary>
        /// Ending both loops and dropping subscriptions does not dispose anything; Dispose also
        /// sets the same flag.
        /// </summary>
        public void Stop()
        {
            _Isstopped = true;
            // Each subscription is removed and unsubscribed, so a later
            // InitializeSubscriptionThread starts with an empty set.
            this.RemoveAllSubscription();
        }

        /// <summary>
        /// The control must be non-null. Each of its three rule expressions is parsed, and the
        /// control is indexed under every feature name the expression mentions. For example,
        /// EnableIf naming features A and B puts the control under A and under B.
        /// </summary>
        public void RegisterControlWithRule(IControl control)
        {
            if (control.Definition != null)
            {
                if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                {
                    ExpressionParser expParser = new ExpressionParser(control.Definition.EnableIf);

                    foreach (string featureName in expParser.FeatureList)
                    {
                        // The Contains check makes repeated registration of the same control
                        // harmless.
                        if (!_EnableIfdictionary.Contains(featureName, control))
                        {
                            _EnableIfdictionary.Add(featureName, control);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                {
                    ExpressionParser expParser = new ExpressionParser(control.Definition.VisibleIf);

                    foreach (string featureName in expParser.FeatureList)
                    {
                        if (!_VisibleIfdictionary.Contains(featureName, control))
                        {
                            _VisibleIfdictionary.Add(featureName, control);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                {
                    ExpressionParser expParser = new ExpressionParser(control.Definition.IncludeIf);

                    foreach (string featureName in expParser.FeatureList)
                    {
                        if (!_IncludeIfdictionary.Contains(featureName, control))
                        {
                            _IncludeIfdictionary.Add(featureName, control);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates every indexed control. A control stored under several features is evaluated
        /// once per entry, each time with the same result.
        /// </summary>
        public void RefreshControl()
        {
            if (_EnableIfdictionary != null)
            {
                foreach (IControl control in _EnableIfdictionary.Values)
                {
                    if (control != null && control.Definition != null)
                    {
                        if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                        {
                            control.Enabled = IsFeatureSetMatch(control.Definition.EnableIf);
                        }
                    }
                }
            }
            // IncludeIf and VisibleIf both write Visible. This method handles IncludeIf first, so
            // for a control with both rules the VisibleIf result, set afterwards, is the one that
            // remains.
            if(_IncludeIfdictionary != null)
            {
                foreach (IControl control in _IncludeIfdictionary.Values)
                {
                    if (control != null && control.Definition != null)
                    {
                        if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                        {
                            control.Visible = IsFeatureSetMatch(control.Definition.IncludeIf);
                        }
                    }
                }
            }
            if(_VisibleIfdictionary != null)
            {
                foreach (IControl control in _VisibleIfdictionary.Values)
                {
                    if (control != null && control.Definition != null)
                    {
                        if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                        {
                            control.Visible = IsFeatureSetMatch(control.Definition.VisibleIf);
                        }
                    }
                }
            }
        }

       /// <summary>
       /// msgImage is a System.Windows.MessageBoxImage, taken as object so that the device class loads
       /// on a runtime without WPF.
       /// </summary>
       public virtual SOLRELIO.Common.SOLRELIOMessageBoxResults ShowUserDialog(string msgContent, string title, 
           SOLRELIO.Common.SOLRELIOMessageBoxButtons msgBoxBtn, object msgImage,
           SOLRELIO.Common.SOLRELIOMessageBoxDefaultButton defaultBtn, Boolean localizedString = false)
       {
           SOLRELIO.Common.SOLRELIOMessageBoxResults result = 
               SOLRELIO.Common.SOLRELIOMessageBoxResults.None;

           // When localizedString is true the caller has already localized msgContent, so it is
           // shown as given; otherwise it is treated as a resource key.
           if (localizedString)
           {
               result = SOLRELIO.Windows.SOLRELIOMessageBox.Show(
                           msgContent, ResourceProvider.GetString(title),
                           msgBoxBtn, (System.Windows.MessageBoxImage)msgImage);
           }
           else
           {
               result = SOLRELIO.Windows.SOLRELIOMessageBox.Show(
                           ResourceProvider.GetString(msgContent), ResourceProvider.GetString(title), 
                           msgBoxBtn, (System.Windows.MessageBoxImage)msgImage);
           }
           
           return result;
       }

        /// <summary>
        /// Touches only controls indexed under the changed feature names. Each control is still
        /// evaluated against its whole expression, so features that did not change also count
        /// toward the result.
        /// </summary>
        public void RefreshControlsOnFeatureChanged(List<string> features)
        {
            foreach (string feature in features)
            {
                if (!string.IsNullOrEmpty(feature))
                {
                    if (_EnableIfdictionary.ContainsKey(feature))
                    {
                        foreach (IControl control in _EnableIfdictionary[feature])
                        {
                            if (control != null && control.Definition != null)
                            {
                                if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                                {
                                    control.Enabled = IsFeatureSetMatch(control.Definition.EnableIf);
                                }
                            }
                        }
                    }
                    // Here VisibleIf is applied before IncludeIf, so when both rules exist the
                    // IncludeIf result is the one left on Visible.
                    if (_VisibleIfdictionary.ContainsKey(feature))
                    {
                        foreach (IControl control in _VisibleIfdictionary[feature])
                        {
                            if (control != null && control.Definition != null)
                            {
                                if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                                {
                                    control.Visible = IsFeatureSetMatch(control.Definition.VisibleIf);
                                }
                            }
                        }
                    }
                    if (_IncludeIfdictionary.ContainsKey(feature))
                    {
                        foreach (IControl control in _IncludeIfdictionary[feature])
                        {
                            if (control != null && control.Definition != null)
                            {
                                if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                                {
                                    control.Visible = IsFeatureSetMatch(control.Definition.IncludeIf);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when any index, or its Values, is null. Removal re-parses the control's
        /// current expressions, so it only finds entries made under the same expressions at
        /// registration time.
        /// </summary>
        public void RemoveControl(IControl control)
        {
            if (_EnableIfdictionary == null || _EnableIfdictionary.Values == null ||
                _VisibleIfdictionary == null || _VisibleIfdictionary.Values == null ||
                _IncludeIfdictionary == null || _IncludeIfdictionary.Values == null)
                return;

            if (_EnableIfdictionary.Values.Contains(control))
            {
                if (control.Definition != null)
                {
                    if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                    {
                        ExpressionParser expParser = new ExpressionParser(control.Definition.EnableIf);

                        foreach (string feature in expParser.FeatureList)
                        {
                            // Remove is attempted only for pairs that are present; a failed
                            // removal is logged at Debug level and the loop continues.
                            if (_EnableIfdictionary.Contains(feature, control) && !_EnableIfdictionary.Remove(feature, control))
                            {
                                _Logger.Debug(string.Format("ClientFDADevice::RemoveControl: Failed to remove the Control {0} from the Enable If dictionary", control.Definition.Name));
                            }
                        }
                    }
                }
            }
            if (_VisibleIfdictionary.Values.Contains(control))
            {
                if (control.Definition != null)
                {
                    if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                    {
                        ExpressionParser expParser = new ExpressionParser(control.Definition.VisibleIf);

                        foreach (string feature in expParser.FeatureList)
                        {
                            if (_VisibleIfdictionary.Contains(feature, control) && !_VisibleIfdictionary.Remove(feature, control))
                            {
                                _Logger.Debug(string.Format("ClientFDADevice::RemoveControl: Failed to remove the Control {0} from the Visible If dictionary", control.Definition.Name));
                            }
                        }
                    }
                }
            }
            if (_IncludeIfdictionary.Values.Contains(control))
            {
                if (control.Definition != null)
                {
                    if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                    {
                        ExpressionParser expParser = new ExpressionParser(control.Definition.IncludeIf);

                        foreach (string feature in expParser.FeatureList)
                        {
                            if (_IncludeIfdictionary.Contains(feature, control) && !_IncludeIfdictionary.Remove(feature, control))
                            {
                                _Logger.Debug(string.Format("ClientFDADevice::RemoveControl: Failed to remove the Control {0} from the Include If dictionary", control.Definition.Name));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a data item whose class is named by the variable definition's TypeOf. It returns
        /// null for an empty name, for a missing definition, for a failed resolution, or for a
        /// resolved object that is not a DataItem.
        /// </summary>
        public DataItem CreateBindableDataItem(string dataItemName)
        {
            if (!string.IsNullOrEmpty(dataItemName))
            {
                IDataItem bindableDataItem = null;

                VariableDefinition bindableDataItemDefinition = this.GetVariableDefinition(dataItemName);
                if (bindableDataItemDefinition == null)
                {
                    _Logger.Error("Could not found data item definition for " + dataItemName);
                    return null;
                }
                Type type = FDADeviceConfiguration.GetConfigElementType(bindableDataItemDefinition.TypeOf);

                // A fresh container per call supplies the logger, definition, device and resource
                // provider as named instances, so the configured type's constructor can ask for
                // any of them.
                CompactContainer container = new CompactContainer();
                container.AddComponentInstance("logger", typeof(ILogger), _Logger);
                container.AddComponentInstance("dataItemDefinition", typeof(VariableDefinition), bindableDataItemDefinition);
                container.AddComponentInstance("device", typeof(IDevice), this);
                container.AddComponentInstance("stringProvider", typeof(SOLRELIO.Localization.IResourceProvider), this.ResourceProvider);
                container.AddComponent("IBindableDataItem", typeof(IDataItem), type);
                try
                {
                    // Resolution errors, such as a constructor the container cannot satisfy, are
                    // logged, and the method then returns null.
                    bindableDataItem = container.Resolve<IDataItem>();
                }
                catch (Exception ex)
                {
                    _Logger.Exception("Error while creating BindableDataItem: " + dataItemName, ex);
                }

                return bindableDataItem as DataItem;
            }
            return null;
        }

        /// <summary>
        /// Keeps a manager assigned earlier through the property and creates one only when none is
        /// set; the manager's own InitializeFeatures runs in both cases.
        /// </summary>
        public void InitializeFeatures()
        {
            if (this.FeatureManager == null)
            {
                _FeatureManager = new FeatureManager(this, _Logger);
            }
            _FeatureManager.InitializeFeatures();
        }

        /// <summary>
        /// Initialize runs before the handler is attached. Each call adds another handler, so
        /// registering the same manager twice runs the change handling twice per event.
        /// </summary>
        public virtual void InitializeConfigChangeManager(IConfigChangeManager changeManager)
        {
            if (changeManager == null)
                return;
            
            changeManager.Initialize();
            changeManager.DeviceConfigurtionChanged += 
                new DeviceConfigurationChangeEventDelegate(changeManager_DeviceConfigurtionChanged);
        }

        /// <summary>
        /// On a configuration change this expires the application's cached data, then the feature
        /// values, then tells each widget. The return value comes only from the application step
        /// and is false when no application is set.
        /// </summary>
        private bool changeManager_DeviceConfigurtionChanged()
        {
            bool result = false;

            if (this._Application != null)
            {
                result = this._Application.ExpireAllCachedData();
            }
            if (this._FeatureManager != null)
            {
                this._FeatureManager.ExpireAllFeatures();
            }

            if (this.WidgetCollection != null)
            {
                foreach (var item in this.WidgetCollection)
                {
                    if (item != null)
                    {
                        item.OnDeviceConfigurationChanged();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reports true when there is no feature manager, since there is then nothing to wait for.
        /// </summary>
        public bool IsFeatureInitialized()
        {
            if (this._FeatureManager == null)
            {
                return true;
            }

            return this._FeatureManager.IsAllFeaturesInitialized();
        }

        /// <summary>
        /// Reads the UI configuration's "deviceInformationSection". It gives null when the section
        /// is missing or the element is not a DeviceInformationDefinition, and it needs
        /// DeviceConfiguration to be set.
        /// </summary>
        public DeviceInformationDefinition DeviceInformation
        {
            get
            {
                Section deviceInfoSection =
                    this.DeviceConfiguration.GetSection("deviceInformationSection");
                if (deviceInfoSection != null)
                {
                    DeviceInformationDefinition element =
                        deviceInfoSection.GetElement("DeviceInformation") as DeviceInformationDefinition;
                    return element;
                }
                return null;
            }

        }

        /// <summary>
        /// Snippets come from the UI configuration; a missing section or an element that is not a
        /// ControlDefinition gives null.
        /// </summary>
        public ControlDefinition GetSnippetDefinition(string name)
        {
            Section section =
                this.DeviceConfiguration.GetSection("snippetsSection");
            if (section != null)
            {
                return section.GetElement(name) as ControlDefinition;
            }
            return null;
        }

        #endregion//Main Functions

        #region Variable
        /// <summary>
        /// A load failure is logged, not thrown. The field already holds the new configuration
        /// object by then, so later lookups run against whatever it managed to load.
        /// </summary>
        public virtual void InitializeUIConfiguration()
        {
            try
            {
                _Deviceconfiguration = new DeviceConfiguration(this.TypeLoader, _Logger);
                _Logger.Info("Loading Device Configuration " + _DeviceConfigurationPath);
                _Deviceconfiguration.Load(_DeviceConfigurationPath);
            }
            catch (System.Exception ex)
            {
                _Logger.Exception("Failed to load device application configuration file" + _DeviceConfigurationPath,
                    ex);
            }
        }

        /// <summary>
        /// Create SubsciptionThread
        /// </summary>
        public virtual void InitializeSubscriptionThread()
        {
            
            // Cleared so that a device stopped earlier can run its loops again. Each call starts a
            // new worker and a new thread.
            this._Isstopped = false;

            // BackgroundWorker raises ProgressChanged on the synchronization context captured by
            // RunWorkerAsync, so when Initialize runs on a UI thread the FireValueChanged calls
            // land on that thread.
            _VariableChangeNotifyWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _VariableChangeNotifyWorker.WorkerReportsProgress = true;
            _VariableChangeNotifyWorker.DoWork += new DoWorkEventHandler(_VariableChangeNotifyWorker_DoWork);
            _VariableChangeNotifyWorker.ProgressChanged += new ProgressChangedEventHandler(_VariableChangeNotifyWorker_ProgressChanged);
            _VariableChangeNotifyWorker.RunWorkerAsync();


            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // _Isstopped is set.
            Thread SubscriptionThread = new Thread(this.SubscriptionThread);
            SubscriptionThread.Name = "Subscription Thread:" + Guid.NewGuid().ToString();
            SubscriptionThread.Start();
        }

        /// <summary>
        /// Order matters. The formatter and validator loaders read _FDADeviceConfiguration and skip
        /// their work when it is null, so InitializeDeviceConfiguration runs first, and the loops
        /// are started before formatters exist.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeDeviceConfiguration();
            InitializeUIConfiguration();
            InitializeSubscriptionThread();
            InitializeFormatters();
            InitializeValidators();
        }

        public virtual void LoadWidget()
        {

        }

        /// <summary>
        /// Drained by the notify worker one item per pass; setting it to null pauses draining
        /// without stopping the loop.
        /// </summary>
        private Queue<IVariable> _PublishChangeNotificationQueue;

        public Queue<IVariable> PublishChangeNotificationQueue
        {
            get { return _PublishChangeNotificationQueue; }
            set { _PublishChangeNotificationQueue = value; }
        }

        /// <summary>
        /// Each pass either publishes one queued variable or, when the queue is empty, checks the
        /// status timer and sleeps. While the queue stays non-empty the status poll waits. The loop
        /// watches only _Isstopped, not CancellationPending.
        /// </summary>
        protected virtual void _VariableChangeNotifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            HiPerfTimer hiPerfTimer = new HiPerfTimer();
            const int interval = 4000;
            hiPerfTimer.Start(interval);
            while (!_Isstopped)
            {
                if (PublishChangeNotificationQueue != null && PublishChangeNotificationQueue.Count > 0)
                {
                    IVariable variable = PublishChangeNotificationQueue.Dequeue();
                    // Hands the variable to ProgressChanged so that FireValueChanged runs on the
                    // worker's captured context instead of this thread.
                    _VariableChangeNotifyWorker.ReportProgress(0, variable);
                    //For the GUI to refresh and not to hang.
                    Thread.Sleep(1);
                }
                else
                {
                    if (hiPerfTimer.IsExpired)
                    {
                        if (DataSource != null)
                        {
                            // The communication status is published through the
                            // "DeviceCommunicationStatus" variable, which is created on the first
                            // poll. Here FireValueChanged runs directly on the worker thread.
                            int status = DataSource.GetCommunicationStatus();
                            IVariable communicationVariable = this.GetOrCreateVariable("DeviceCommunicationStatus");
                            if (communicationVariable != null)
                            {
                                communicationVariable.UpdateValue(status);
                                communicationVariable.FireValueChanged();
                            }
                        }
                        // Restarting the timer only after a poll spaces polls by at least the
                        // interval, plus the time the queue kept the loop busy.
                        hiPerfTimer.Start(interval);
                    }
                    // The short sleep keeps an idle loop from spinning a core.
                    Thread.Sleep(3);
                }
            }
        }

        /// <summary>
        /// Exceptions thrown by value-changed listeners are logged at Fatal and swallowed, so one
        /// failing listener does not stop later notifications.
        /// </summary>
        private void _VariableChangeNotifyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e != null && e.UserState != null && e.UserState is IVariable)
                {
                    IVariable variable = e.UserState as IVariable;
                    if (variable != null)
                    {
                        variable.FireValueChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Fatal(" Exception in Variable Change " + ex.Message);
            }
        }

        /// <summary>
        /// Load the Formatter Section into 
        /// </summary>
        protected void InitializeFormatters()
        {
            SOLRELIO.Configuration.Section section = null;

            if (_FDADeviceConfiguration != null)
            {
                section = _FDADeviceConfiguration.GetSection("formatterSection");
            }

            if (section != null)
            {
                foreach (SOLRELIO.Common.FormatterDefinition formatter in section.Children)
                {
                    if (formatter != null && !_Formatters.ContainsKey(formatter.Name))
                    {
                        Type type = _TypeLoader.LoadType(formatter.Type);
                        if (type != null)
                        {
                            IValueFormatter valueFormatter =
                                Activator.CreateInstance(type, _Logger)
                                as IValueFormatter;
                            if (valueFormatter != null)
                            {
                                // Device and Definition are set before Initialize so the formatter
                                // can read both during its own setup.
                                valueFormatter.Device = this;
                                valueFormatter.Definition = formatter;
                                valueFormatter.Initialize();
                                _Formatters.Add(formatter.Name, valueFormatter);
                            }
                        }
                    }
                }
            }
            else
            {
                _Logger.Info("ClientFDADevice::InitializeFormatters: No formatter section defined.");
            }
        }

        /// <summary>
        /// Load the validator section
        /// </summary>
        protected void InitializeValidators()
        {
            SOLRELIO.Configuration.Section section = null;
            if (_FDADeviceConfiguration != null)
            {
                section = _FDADeviceConfiguration.GetSection("validatorSection");
            }

            if (section == null)
                return;

            foreach (SOLRELIO.Common.ValidatorDefinition validator in section.Children)
            {
                if (validator != null && !_Validators.ContainsKey(validator.Name))
                {
                    Type type = _TypeLoader.LoadType(validator.Type);
                    if (type != null)
                    {
                        IValidator validatorSubclass = Activator.CreateInstance(type) as IValidator;
                        if (validatorSubclass != null)
                        {
                            validatorSubclass.Device = this;
                            validatorSubclass.InitializeValidator();
                            _Validators[validator.Name] = validatorSubclass;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the item's "Unit" property to the item it names and reads that item. For
        /// example, an item "Flow" whose Unit value is "FlowUnit" reads "FlowUnit". When there is
        /// no tag or no Unit it returns Bad with an empty diagnostic.
        /// </summary>
        public StatusCode ReadUnitValueForDataItem(OperationContext context, Item item, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");

            FDAVariableDefinition variableTag = this.FDADeviceConfiguration.GetDataItemTag(item.Name);
            if (variableTag != null)
            {
                if (variableTag.ContainsElement("Unit"))
                {
                    //These Contains() are for read of conditional Units in which either from Enum or FDAVariable
                    PropertyDefinition unitForVariable = variableTag.GetElement("Unit") as PropertyDefinition;
                    return this.ReadUnitItem(context, new Item(unitForVariable.Value), out value, out diagnosticInfo);
                }
            }

            value = null;
            diagnosticInfo = new DiagnosticInfo();
            return StatusCode.Bad;
        }

        /// <summary>
        /// The enum is matched only after a good unit read with a value. Values are matched as
        /// strings, and the first equal child wins. enumDataValue stays null when nothing matches.
        /// </summary>
        public StatusCode ReadUnitEnumItemForDataItem(OperationContext context, Item item, out EnumItem enumDataValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");

            StatusCode statusCode = StatusCode.Bad;
            enumDataValue = null;
            diagnosticInfo = null;
            ItemValueResult value = null;

            FDAVariableDefinition variableTag = this.FDADeviceConfiguration.GetDataItemTag(item.Name);
            statusCode = this.ReadUnitValueForDataItem(context, item, out value, out diagnosticInfo);

            if (StatusCode.IsGood(statusCode) && value != null && value.Value != null && variableTag != null)
            {
                if (variableTag.ContainsElement("Unit"))
                {
                    PropertyDefinition unitForVariable = variableTag.GetElement("Unit") as PropertyDefinition;
                    //This is to read the Enum from the Unit.
                    //These Contains() are for read of conditional Units in which either from Enum or FDAVariable
                    FDAVariableDefinition unitVariableTag = this.FDADeviceConfiguration.GetDataItemTag(unitForVariable.Value);
                    if (unitVariableTag != null)
                    {
                        if (unitVariableTag.ContainsElement("Enum"))
                        {
                            PropertyDefinition enumUnitForVariable = unitVariableTag.GetElement("Enum") as PropertyDefinition;
                            EnumVariableDefinition enumSource = this.FDADeviceConfiguration.GetDataItemTag(enumUnitForVariable.Value) as EnumVariableDefinition;
                            if (enumSource != null)
                            {
                                ElementDefinition returnedEnum = null;
                                foreach (ElementDefinition enumChild in enumSource.Children)
                                {
                                    if (enumChild.Value.ToString() == value.Value.ToString())
                                    {
                                        returnedEnum = enumChild;
                                        break;
                                    }
                                }

                                if (returnedEnum != null)
                                {
                                    enumDataValue = new EnumItem(returnedEnum.Name, returnedEnum.Value, returnedEnum.Label, _Logger);
                                }
                            }
                        }
                    }
                }
            }

            return statusCode;
        }

        /// <summary>
        /// Reads the unit item through the regular Read path, so its mirrored variable is updated
        /// as well.
        /// </summary>
        public StatusCode ReadUnitItem(OperationContext context, Item item, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");

            StatusCode statusCode = StatusCode.Bad;

            FDAVariableDefinition variableTag = this.FDADeviceConfiguration.GetDataItemTag(item.Name);
            return this.Read(context, item, out value, out diagnosticInfo);
        }
       
        /// <summary>
        /// Context and items must be non-null. Exceptions from the data source are not caught here,
        /// unlike Read. The returned status is the data source's overall status, and per-item
        /// outcomes are in resultCollection.
        /// </summary>
        public virtual StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            out ItemResultCollection resultCollection,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode statusCode = StatusCode.Good;
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            resultCollection = new ItemResultCollection();

            ItemResult[] itemResults = new ItemResult[itemsToWrite.Count];
            DiagnosticInfo[] diagnosticInfoArray = new DiagnosticInfo[itemsToWrite.Count];
            
            // Overrides whatever priority the caller set, including the 1 set by Write(string,
            // object).
            context.Priority = OperationPriority.Highest; //SetToHeighestPriority
            statusCode = this._DataSource.Write(context, itemsToWrite, ref itemResults, ref diagnosticInfoArray);
            
            foreach (ItemResult itemResult in itemResults)
            {
                resultCollection.Add(itemResult);
            }

            // Called after the results are collected, because only items with a good per-item
            // status are mirrored into variables.
            UpdateVariableCollection(itemsToWrite, resultCollection);

            foreach (DiagnosticInfo diagnosticInfo in diagnosticInfoArray)
            {
                diagnosticInfoCollection.Add(diagnosticInfo);
            }

            return statusCode;
        }

        /// <summary>
        /// A data source exception is logged and the status is Bad. In that case the pre-sized
        /// arrays hold only nulls, which the null check skips, so the result collection comes back
        /// empty.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection valueResultCollection,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode statusCode = StatusCode.Good;

            valueResultCollection = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            ItemValueResult[] itemValueResults = new ItemValueResult[itemsToRead.Count];
            DiagnosticInfo[] diagnosticInfoArray = new DiagnosticInfo[itemsToRead.Count];

            try
            {
                // The out arguments write straight into the local arrays, so when the call throws
                // they keep the pre-sized null-filled arrays.
                statusCode = this._DataSource.Read(context, itemsToRead, out itemValueResults, out diagnosticInfoArray);
            }
            catch (Exception e)
            {
                statusCode = StatusCode.Bad;
                _Logger.Exception("Error _DataSource.Read " + itemsToRead.ToString(), e);
            }

            //Update the Variable
            foreach (ItemValueResult itemValueResult in itemValueResults)
            {
                if (itemValueResult != null && !string.IsNullOrEmpty(itemValueResult.Name))
                {
                    IVariable variable = GetOrCreateVariable(itemValueResult.Name);
                    if (variable != null)
                    {
                        variable.UpdateValue(itemValueResult);
                    }
                    valueResultCollection.Add(itemValueResult);
                }
            }

            foreach (DiagnosticInfo diagnosticInfo in diagnosticInfoArray)
            {
                diagnosticInfoCollection.Add(diagnosticInfo);
            }

            return statusCode;
        }

        /// <summary>
        /// Reads the items and returns their results.
        /// </summary>
        public ItemValueResultCollection ReadSync(OperationContext context, ItemCollection itemsToRead,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemValueResultCollection valueResultCollection;
            Read(context, itemsToRead, out valueResultCollection, out diagnosticInfoCollection);
            return valueResultCollection;
        }

        /// <summary>
        /// Reads one item and hands back its raw value. The value stays null unless the status is
        /// good and the first result is non-null.
        /// </summary>
        public StatusCode Read(string FDAName, out object value)
        {
            Guard.StringNotNullOrEmpty(FDAName, "FDAName");

            DiagnosticInfoCollection diagnosticInfoCollection;
            ItemValueResultCollection valueResultCollection;
            ItemCollection itemsToRead = new ItemCollection();
            StatusCode statusCode = StatusCode.Bad;

            value = null;
            try
            {
                Item item = new Item();
                item.Name = FDAName;
                itemsToRead.Add(item);
                value = null;
                statusCode = this.Read(new OperationContext(), itemsToRead, out valueResultCollection, out diagnosticInfoCollection);

                // A Bad status short-circuits before the index, so an empty result after a data
                // source failure is never indexed.
                if (StatusCode.IsGood(statusCode) && valueResultCollection != null && valueResultCollection[0] != null)
                {
                    value = valueResultCollection[0].Value;
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // An ArgumentOutOfRangeException raised in the try maps to the specific status
                // code 5102 rather than Bad; both cases are logged.
                statusCode = new StatusCode(5102);
                _Logger.Exception("Error while reading items " + itemsToRead.ToString(), ex);
            }
            catch (Exception ex)
            {
                statusCode = StatusCode.Bad;
                _Logger.Exception("Error while reading items " + itemsToRead.ToString(), ex);
            }

            return statusCode;
        }

        /// <summary>
        /// Writes one named value. The priority 1 set here is replaced by Highest inside Write.
        /// </summary>
        public StatusCode Write(string FDAName, object value)
        {
            Guard.StringNotNullOrEmpty(FDAName, "FDAName");

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection resultCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;
            StatusCode statusCode = StatusCode.Bad;

            ItemValue item = new ItemValue();
            item.Name = FDAName;
            item.Value = value;
            itemsToWrite.Add(item);

            statusCode = this.Write(new OperationContext() { Priority = 1 }, itemsToWrite, out resultCollection, out diagnosticInfoCollection);

            // When there is a per-item result, its status replaces the overall one, so the caller
            // sees the outcome for this item.
            if (resultCollection.Count > 0)
            {
                statusCode = resultCollection[0].StatusCode;
            }

            return statusCode;
        }

        /// <summary>
        /// Clears features and expires the data source cache before disconnecting, then releases
        /// variables through ShutDown. It does not set _Isstopped, so the two loops keep running
        /// until Stop or Dispose.
        /// </summary>
        public void Disconnect()
        {
            if (_FeatureManager != null)
            {
                _FeatureManager.Clear();
            }
            if (_DataSource != null)
            {
                _DataSource.ExpireAllCachedData();
            }
            if (_DataSource != null)
            {
                _DataSource.Disconnect();
            }
            this.ShutDown();
        }

        /// <summary>
        /// Each variable is closed and then disposed while the lock is held. The collection is then
        /// set to null, so later GetOrCreateVariable calls return new variables that are never
        /// stored.
        /// </summary>
        public virtual void ShutDown()
        {
            lock (_VariableLock)
            {
                if (_VariableCollection != null)
                {
                    foreach (IVariable item in _VariableCollection)
                    {
                        item.Close();
                        item.Dispose();
                    }
                    _VariableCollection.Clear();
                    _VariableCollection = null;
                }
            }

            if (_FeatureManager != null)
            {
                // The manager is disposed and then cleared before the reference is dropped.
                _FeatureManager.Dispose();
                _FeatureManager.Clear();
                _FeatureManager = null;
            }
        }

        /// <summary>
        /// Mirrors the results into variables before the caller's callback runs, so handlers see
        /// updated variables. A null response is logged and the callback is not called. Exceptions
        /// from either step are swallowed.
        /// </summary>
        public IAsyncResult ReadAsync(OperationContext context, Data.ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            IAsyncResult FDAAsync = this._DataSource.ReadAsync(context, itemsToRead, delegate(ReadResponse readResponse)
            {
                try
                {
                    if (readResponse != null)
                    {
                        UpdateVariableCollection(readResponse.ResultCollection);
                        deviceReadcallback(readResponse);
                    }
                    else
                    {
                        _Logger.Error("ClientFDADevice:ReadAsync.Response is null");
                    }
                }
                catch (System.Exception)
                {
                }
            });
            return FDAAsync;
        }

        /// <summary>
        /// Same mirroring as the loop in Read, without building output. A null collection is
        /// ignored, and unnamed results are skipped.
        /// </summary>
        public void UpdateVariableCollection(SOLRELIO.Data.ItemValueResultCollection resultCollection)
        {
            if (resultCollection == null)
                return;

            //Update the Variable
            foreach (ItemValueResult itemValueResult in resultCollection)
            {
                if (itemValueResult != null && !string.IsNullOrEmpty(itemValueResult.Name))
                {
                    IVariable variable = GetOrCreateVariable(itemValueResult.Name);
                    if (variable != null)
                    {
                        variable.UpdateValue(itemValueResult);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no data source is set.
        /// </summary>
        public void CancelRequests(string sessionID)
        {
            if (_DataSource != null)
            {
                _DataSource.CancelRequests(sessionID);
            }
        }

        /// <summary>
        /// The priority is forced to Highest before the null check, so the caller's context is
        /// changed even when null is returned. The callback runs only when both the response and
        /// its result collection are non-null.
        /// </summary>
        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWriteCallback)
        {
            context.Priority = OperationPriority.Highest; //SetHeighestPriority

            if (_DataSource == null)
                return null;

            IAsyncResult FDAAsync = this._DataSource.WriteAsync(context, itemsToWrite, delegate(WriteResponse writeResponse)
            {
                if (writeResponse != null && writeResponse.ResultCollection != null)
                {
                    UpdateVariableCollection(itemsToWrite, writeResponse.ResultCollection);
                    deviceWriteCallback(writeResponse);
                }
            });
            return FDAAsync;
        }

        /// <summary>
        /// Mirrors writes without reading back. A variable is updated only for a good result whose
        /// name has a variable definition and whose written value is non-null. For example, writing
        /// Flow=5 with a good result sets variable Flow to 5 and fires its change at once.
        /// </summary>
        public void UpdateVariableCollection(ItemValueCollection itemsToWrite, ItemResultCollection results)
        {
            foreach (ItemResult itemResult in results)
            {
                if (itemResult != null && StatusCode.IsGood(itemResult.StatusCode))
                {
                    VariableDefinition variableDefinition = GetVariableDefinition(itemResult.Name);
                    if (variableDefinition != null)
                    {
                        IVariable variable = GetOrCreateVariable(itemResult.Name);
                        if (variable != null)
                        {
                            if (itemsToWrite.Contains(itemResult.Name) && itemsToWrite[itemResult.Name].Value != null)
                            {
                                variable.UpdateValue(itemsToWrite[itemResult.Name].Value);
                                variable.FireValueChanged();
                            }
                        }

                    }
                }
            }
        }
        #endregion//Variable

        #region Subscription
        /// <summary>
        /// The subscription gets a new GUID name and is not registered; the subscription thread
        /// ignores it until AddSubscription is called.
        /// </summary>
        public IDeviceDataSubscription CreateSubscription()
        {
            return this.CreateSubscription(Guid.NewGuid().ToString());
        }

        public IDeviceDataSubscription CreateSubscription(string name)
        {
            IDeviceDataSubscription subscription = 
                new DeviceDataIntervalSubscription(name, this);

            return subscription;
        }

        /// <summary>
        /// Like the named overload, but it also passes a session ID to the subscription; the result
        /// is still unregistered.
        /// </summary>
        public IDeviceDataSubscription CreateSubscription(string name, string sessionID)
        {
            IDeviceDataSubscription subscription = 
                new DeviceDataIntervalSubscription(name, this, sessionID);

            return subscription;
        }

        /// <summary>
        /// Lookup and creation happen under one lock, so two callers with the same name share one
        /// subscription. The nested lock in AddSubscription re-enters the same monitor. After
        /// Dispose the collection is null, so the new subscription is returned unregistered.
        /// </summary>
        public IDeviceDataSubscription GetOrCreateSubscription(string name)
        {
            lock (_SubscriptionLock)
            {
                if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(name))
                {
                    return this.GetSubscription(name);
                }

                IDeviceDataSubscription subscription = 
                    new DeviceDataIntervalSubscription(name, this);

                this.AddSubscription(subscription);

                return subscription;
            }
        }

        /// <summary>
        /// Adding a subscription the collection already contains is a no-op.
        /// </summary>
        public void AddSubscription(IDeviceDataSubscription subscription)
        {
            lock (_SubscriptionLock)
            {
                if (_SubscriptionCollection != null && !_SubscriptionCollection.Contains(subscription))
                {
                    _SubscriptionCollection.Add(subscription);
                }
            }
        }

        /// <summary>
        /// Gives null for a name that is not registered and, after Dispose, for every name.
        /// </summary>
        public IDeviceDataSubscription GetSubscription(string name)
        {
            if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(name))
            {
                return _SubscriptionCollection[name];
            }
            return null;
        }

        /// <summary>
        /// Unsubscribe runs even for a subscription that was never registered. Errors from removal
        /// or Unsubscribe are logged, not thrown.
        /// </summary>
        public void RemoveSubscription(IDeviceDataSubscription subscription)
        {
            lock (_SubscriptionLock)
            {
                try
                {
                    if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(subscription))
                    {
                        _SubscriptionCollection.Remove(subscription);
                    }
                    subscription.Unsubscribe();
                }
                catch (Exception ex)
                {
                    _Logger.Exception("error while removing subscription", ex);
                }
            }
        }

        /// <summary>
        /// Unknown IDs are ignored.
        /// </summary>
        public void RemoveSubscription(string subscriptionId)
        {
            IDeviceDataSubscription subscription = this.GetSubscription(subscriptionId);
            if (subscription != null)
            {
                this.RemoveSubscription(subscription);
            }
        }

        /// <summary>
        /// Only unsubscribes; the subscription stays registered, so ResumeAllSubscription will call
        /// Subscribe on it again.
        /// </summary>
        public void PauseSubscription(IDeviceDataSubscription subscription)
        {
            subscription.Unsubscribe();
        }

        public void PauseSubscription(string subscriptionId)
        {
            IDeviceDataSubscription subscription = GetSubscription(subscriptionId);
            if (subscription != null)
            {
                subscription.Unsubscribe();
            }
        }

        /// <summary>
        /// Works from a snapshot because RemoveSubscription removes entries from the live
        /// collection during the loop.
        /// </summary>
        public void RemoveAllSubscription()
        {
            lock (_SubscriptionCollection)
            {
                foreach (var subscription in GetSubscriptions())
                {
                    RemoveSubscription(subscription);
                }
            }
        }

        /// <summary>
        /// Iterates the live collection under the lock, so Unsubscribe must not add or remove
        /// subscriptions on this device.
        /// </summary>
        public void PauseAllSubscription()
        {
            lock (_SubscriptionLock)
            {
                foreach (var subscription in _SubscriptionCollection)
                {
                    subscription.Unsubscribe();
                }
            }
        }

        /// <summary>
        /// Calls Subscribe on every registered subscription, including ones paused individually.
        /// </summary>
        public void ResumeAllSubscription()
        {
            lock (_SubscriptionLock)
            {
                foreach (var subscription in _SubscriptionCollection)
                {
                    subscription.Subscribe();
                }
            }
        }

        /// <summary>
        /// Copies the collection under the lock so callers can iterate and execute subscriptions
        /// while adds and removes go ahead. A subscription removed after the copy can still be
        /// visited in that pass.
        /// </summary>
        private DeviceDataSubscriptionCollection GetSubscriptions()
        {
            DeviceDataSubscriptionCollection copy = new DeviceDataSubscriptionCollection();
            lock (_SubscriptionLock)
            {
                foreach (IDeviceDataSubscription subscription in _SubscriptionCollection)
                {
                    copy.Add(subscription);
                }
            }
            return copy;
        }

        /// <summary>
        /// Scans a fresh snapshot about every 5 milliseconds; the sleep sits in finally so it also
        /// follows a failed pass. _Isstopped is checked again for each subscription so Stop ends a
        /// pass early.
        /// </summary>
        private void SubscriptionThread()
        {
            while (!_Isstopped)
            {
                try
                {
                    foreach (IDeviceDataSubscription subscription in this.GetSubscriptions())
                    {
                        // An update-once subscription is skipped for good once it has updated.
                        if (subscription.isUpdateOnce && subscription.UpdatedOnce)
                        {
                            continue;
                        }
                        // The per-subscription catch keeps one failing subscription from skipping
                        // the rest of the pass.
                        try
                        {
                            if (subscription.IsActive && subscription.IsExpired && !_Isstopped)
                            {
                                subscription.Execute();
                            }
                        }
                        catch (Exception ex)
                        {
                            _Logger.Exception("Terminal Image Could not found", ex);
                        }
                    }
                }
                catch (Exception exception)
                {
                    _Logger.Exception("Exception Captured in Subscription Thread", exception);
                }
                finally
                {
                    Thread.Sleep(5);
                }
            }
        }
        #endregion//Subscription

        #region Validators
        /// <summary>
        /// Unknown names fall back to the "Generic" entry, so a configuration without a "Generic"
        /// formatter makes unknown names throw KeyNotFoundException. A null name throws from
        /// ContainsKey. Null is returned only after Dispose.
        /// </summary>
        public IValueFormatter GetFormatter(string name)
        {
            if (_Formatters == null)
            {
                return null;
            }

            if (_Formatters.ContainsKey(name))
            {
                return _Formatters[name];
            }
            else
            {
                return _Formatters["Generic"];
            }
        }

        /// <summary>
        /// Formats a value with the named formatter; an empty name or a null value gives an empty string.
        /// </summary>
        public string GetFormattedText(string formatterType, object value, string formatString)
        {
            if (string.IsNullOrEmpty(formatterType) || value == null)
            {
                return string.Empty;
            }

            IValueFormatter formatter = GetFormatter(formatterType);
            return formatter == null ? string.Empty : formatter.Format(value, formatString);
        }

        /// <summary>
        /// Returns null for unknown names and after Dispose; a null name throws from ContainsKey.
        /// </summary>
        public IValidator GetValidator(string name)
        {
            if (_Validators != null && _Validators.ContainsKey(name))
            {
                return _Validators[name];
            }
            return null;
        }
        #endregion//Validators

        #region FDAVariable
        /// <summary>
        /// Gets the IBindable FDA Item from the collection or
        /// Creates if not present.
        /// </summary>
        /// <param name="name">Variable Name</param>
        /// <returns>IBindable FDA Item</returns>
        public IVariable GetOrCreateVariable(string name)
        {
            IVariable variable = null;

            // Features create their variables here while the data source's callbacks do the same.
            lock (_VariableLock)
            {
                if (HasVariable(name))
                {
                    variable = GetVariable(name);
                    if (variable != null)
                    {
                        variable.Initialize();
                    }

                    return variable;
                }
                else
                {
                    variable = new Variable(name, this);
                    variable.Initialize();
                    this.AddVariable(variable);
                    return variable;
                }
            }
        }

        /// <summary>
        /// Not locked itself; GetOrCreateVariable holds _VariableLock around its call. A duplicate
        /// name is ignored and the first variable stays.
        /// </summary>
        public void AddVariable(IVariable variable)
        {
            if (!HasVariable(variable.Name) && _VariableCollection != null)
            {
                _VariableCollection.Add(variable);
            }
        }

        public IVariable GetVariable(string name)
        {            
            if (_VariableCollection != null && _VariableCollection.Contains(name))
            {
                return _VariableCollection[name];
            }
            return null;
        }

        public bool HasVariable(string name)
        {
            if (_VariableCollection != null && _VariableCollection.Contains(name))
            {
                return true;
            }
            return false;
        }
        #endregion//FDAVariable

        #region Launcher
        /// <summary>
        /// Overridable; this version allows closing without any checks.
        /// </summary>
        public virtual bool PrepareToClose()
        {
            return true;
        }
        public virtual void Close()
        {
            
        }
        public virtual void Print()
        {
        }
        /// <summary>
        /// Uses Usecase to launch a non-device ui.
        /// </summary>
        public virtual bool LaunchUseCase(string useCaseName, PopupType popupType)
        {
            return true;
        }

        /// <summary>
        /// This method activates the Non Device UI via Usecase object.
        /// </summary>
        /// <param name="menuDefinition"></param>
        public virtual void LaunchUseCase(MenuItemDefinition menuDefinition)
        {
            
        }

        #endregion

        #region ChannelTraffic
        /// <summary>
        /// For getting the logging data from the solo device.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<IOBuffer> GetChannelTrafficData(int position, int count)
        {
            if (_DataSource != null)
            {
                return this._DataSource.GetChannelTrafficData(position, count);
            }

            return null;
        }

        /// <summary>
        /// Same as the position overload, but selects traffic by a start and end tick range.
        /// </summary>
        public List<IOBuffer> GetChannelTrafficData(long startTicks, long endTicks)
        {
            if (_DataSource != null)
            {
                return this._DataSource.GetChannelTrafficData(startTicks, endTicks);
            }

            return null;
        }
        #endregion//ChannelTraffic

        #region ConditionManager

        #endregion//ConditionManager

        #region Connection Service
        ///<summary>
        ///Gets the current attached NetworkService Object. This method used in gettting time sync in device.
        ///</summary>
        public INetworkService ConnectionService { get; set; }
        #endregion//Connection Service

        #region Widget

        /// <summary>
        /// Keyed by widget name; the private setter keeps the instance fixed from the constructor
        /// onward.
        /// </summary>
        public DeviceWidgetCollection WidgetCollection { get; private set; }

        public IWidgetController GetWidget(string name)
        {
            IWidgetController widget = null;
            if (WidgetCollection != null)
            {
                if (WidgetCollection.Contains(name))
                {
                    widget = WidgetCollection[name];
                }
            }
            return widget;
        }

        /// <summary>
        /// A widget whose name is already present is ignored, and the first one stays.
        /// </summary>
        public void AddWidget(IWidgetController widget)
        {
            if (widget != null && WidgetCollection != null)
            {
                if (!WidgetCollection.Contains(widget.Name))
                {
                    WidgetCollection.Add(widget);
                }
            }
        }

        /// <summary>
        /// Removes by name, so it removes whichever widget currently holds that name, even if it is
        /// a different instance.
        /// </summary>
        public void RemoveWidget(IWidgetController widget)
        {
            if (widget != null && widget.Name != null && WidgetCollection != null)
            {
                if (WidgetCollection.Contains(widget.Name))
                {
                    WidgetCollection.Remove(widget.Name);
                }
            }
        }

        public void RemoveWidget(string widgetName)
        {
            if (!string.IsNullOrEmpty(widgetName) && WidgetCollection != null)
            {
                if (WidgetCollection.Contains(widgetName))
                {
                    IWidgetController widget = this.GetWidget(widgetName);
                    WidgetCollection.Remove(widgetName);
                }
            }
        }
        #endregion//Widget

        #region Other Device Functions

        #region IsConditionValid
        /// <summary>
        /// Without a condition manager every condition is invalid, and the call is logged as an
        /// error.
        /// </summary>
        public virtual bool IsConditionValid(string name)
        {
            if (ConditionManager == null)
            {
                _Logger.Error(
                    "ConditionManager is NULL and IsConditionValid called for Name : " + name);
                return false;
            }
            return ConditionManager.IsConditionValid(name);
        }
        #endregion//IsConditionValid

        /// <summary>
        /// Set while the FRP wizard has started a meter verification.
        /// </summary>
        public bool FRPSetLaunched { get; set; }

        #endregion//Other Device Functions

        #region IUserRole
        public virtual int UserLevel { get; set; }

        /// <summary>
        /// Overridable; returns false here.
        /// </summary>
        public virtual bool IsObserver()//Returns false for devices other than OPI
        {
            return false;
        }
        #endregion//IUserRole

        #region IDisposable
        /// <summary>
        /// To hepl in disposing this
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                _Isstopped = true;

                if (_SubscriptionCollection != null)
                {
                    _SubscriptionCollection.Dispose();
                    _SubscriptionCollection = null;
                }

                if (_VariableChangeNotifyWorker != null)
                {
                    // CancelAsync only sets a request flag; the DoWork loop ends because of
                    // _Isstopped, set above.
                    _VariableChangeNotifyWorker.CancelAsync();
                    _VariableChangeNotifyWorker.DoWork -= new DoWorkEventHandler(_VariableChangeNotifyWorker_DoWork);
                    _VariableChangeNotifyWorker.ProgressChanged -= new ProgressChangedEventHandler(_VariableChangeNotifyWorker_ProgressChanged);
                    _VariableChangeNotifyWorker.Dispose();
                    _VariableChangeNotifyWorker = null;
                }

                if (_Deviceconfiguration != null)
                {
                    _Deviceconfiguration.Dispose();
                    _Deviceconfiguration = null;
                }

                if(ConditionManager != null)
                {
                    ConditionManager.Dispose();
                    ConditionManager = null;
                }

                if (_Formatters != null)
                {
                    IEnumerator FormatterValuesEnumerator = 
                        _Formatters.Values.GetEnumerator();
                    if (FormatterValuesEnumerator != null)
                    {
                        while (FormatterValuesEnumerator.MoveNext())
                        {
                            IValueFormatter Formatter = 
                                FormatterValuesEnumerator.Current 
                                as IValueFormatter;
                            if (Formatter != null)
                            {
                                Formatter.Dispose();
                                Formatter = null;
                            }
                        }
                    }

                    _Formatters.Clear();
                    _Formatters = null;
                }
                if(_Validators != null)
                {
                    _Validators.Clear();
                    _Validators = null;
                }
                if(_VariableCollection != null)
                {
                    _VariableCollection.Dispose();
                    _VariableCollection = null;
                }
                if (_PublishChangeNotificationQueue != null)
                {
                    IEnumerator CollectionValuesEnumerator = 
                        _PublishChangeNotificationQueue.GetEnumerator();
                    if (CollectionValuesEnumerator != null)
                    {
                        while (CollectionValuesEnumerator.MoveNext())
                        {
                            IVariable variable = CollectionValuesEnumerator.Current 
                                as IVariable;
                            if (variable != null)
                            {
                                variable.Dispose();
                                variable = null;
                            }
                        }
                    }
                    _PublishChangeNotificationQueue.Clear();
                    _PublishChangeNotificationQueue = null;
                }
                if (_FeatureManager != null)
                {
                    _FeatureManager.Dispose();
                    _FeatureManager = null;
                }
                
                DisposeControlsInMultiDictionary(_EnableIfdictionary);
                _EnableIfdictionary = null;

                DisposeControlsInMultiDictionary(_VisibleIfdictionary);
                _VisibleIfdictionary = null;

                DisposeControlsInMultiDictionary(_IncludeIfdictionary);
                _IncludeIfdictionary = null;
            }
            // These two lines run even when disposable is false, so the base class always sees its
            // own Dispose(bool).
            this.ControlFactory = null;
            base.Dispose(disposable);
        }        

        /// <summary>
        /// Disposes the controls stored under every feature key and then empties the dictionary; a
        /// null dictionary is ignored.
        /// </summary>
        private void DisposeControlsInMultiDictionary(MultiDictionary<string, IControl> controlDictionary)
        {
            if (controlDictionary == null)
                return;
            foreach (var item in controlDictionary)
            {
                ICollection<IControl> controlCollection = item.Value;
                foreach (IControl control in controlCollection)
	            {
		            if (control != null)
	                {
                        control.Dispose();
	                }
	            }
            }
            controlDictionary.Clear();
        }
        #endregion//IDisposable

        #region Value
        /// <summary>
        /// Falls back to the item name itself when no definition exists; otherwise the definition's
        /// Label is used as a resource key and the localized text is returned.
        /// </summary>
        public string GetLabelForItem(string itemName)
        {
            string label = itemName;
            VariableDefinition vd = GetVariableDefinition(itemName);
            if (vd != null)
            {
                label = this.ResourceProvider.GetString(vd.Label);
            }

            return label;
        }

        public int SoftwareVersion { get; set; }
        #endregion//Value

        #region Feature
        /// <summary>
        /// Matches the requested names against "featureSection" and reads only the first requested
        /// feature of each definition Type. For example, requesting A then B, both of Type T, reads
        /// only A. Names missing from the section are ignored, and nothing is read without a
        /// feature manager.
        /// </summary>
        public void RefreshFeatures(List<string> features)
        {
            if (features == null)
            {
                return;
            }
            SOLRELIO.Configuration.Section section = this.FDADeviceConfiguration.GetSection("featureSection");
            if (section == null)
            {
                return;
            }
            var featureDefList = new Dictionary<string, string>();
            foreach (string item in features)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    foreach (SOLRELIO.Common.FeatureDefinition featureDef in section.Children)
                    {
                        if (featureDef != null && featureDef.Name == item)
                        {
                            if (!featureDefList.ContainsKey(featureDef.Type))
                            {
                                featureDefList.Add(featureDef.Type, featureDef.Name);
                            }
                        }
                    }
                }
            }

            if (_FeatureManager != null)
            {
                featureDefList.Values.ToList().ForEach(F => 
                {
                    _FeatureManager.ReadFeature(F);
                });
            }
        }

        /// <summary>
        /// Expires the cached data and the feature values, but unlike the configuration-change
        /// handler it does not notify widgets.
        /// </summary>
        public void ExpireAllCachedAndFeatures()
        {
            if (_DataSource != null)
            {
                _DataSource.ExpireAllCachedData();
            }
            if (_FeatureManager != null)
            {
                _FeatureManager.ExpireAllFeatures();
            }
        }

        /// <summary>
        /// Does nothing without a feature manager.
        /// </summary>
        public void ReadFeature(string featureName)
        {
            if (_FeatureManager != null)
            {
                _FeatureManager.ReadFeature(featureName);
            }
        }

        /// <summary>
        /// Reports false when there is no feature manager, unlike IsFeatureInitialized, which
        /// reports true in that case.
        /// </summary>
        public bool IsFeatureRefreshed()
        {
            bool result = false;
            if (_FeatureManager != null)
            {
                result = _FeatureManager.IsFeatureRefreshed();
            }
            return result;
        }
        #endregion //Feature

        #region IDisposable Members
        /// <summary>
        /// Routes the explicit interface call to the base class's public Dispose().
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose();
        }
        #endregion
    }
}
