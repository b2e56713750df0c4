/*
 * Client-side device that stands between the UI and an IDataSource. Reads and writes go to the
 * data source, and their results are copied into an in-memory collection of named variables that
 * is created on demand and guarded by _VariableLock. Initialize loads configuration and then
 * starts two loops that run until Stop or Dispose sets _Isstopped. One is a BackgroundWorker that
 * drains the change-notification queue and polls communication status; the other is a thread that
 * runs due subscriptions. Controls are indexed by the feature names in their EnableIf, VisibleIf
 * and IncludeIf expressions, so a feature change re-evaluates only the controls that depend on it.
 * Configuration-change events expire cached data and then notify widgets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using SOLRELIO.UI;

namespace SOLRELIO.Client
{
    using System.Linq;

    using SOLRELIO.Common;
    using Cache;
    using Data;
    using Feature;
    using Formatters;
    using Localization;
    using Network;
    using UI;
    using Util;
    using DataAccess;

    using Wintellect.PowerCollections;
    using Validators;
    using InversionOfControl;

    /// <summary>
    /// class implemented Client specific properties of the base device.
    /// </summary>
    public class ClientFDADevice : SOLRELIO.Network.Device, SOLRELIO.Network.IDevice, IDisposable
    {
        #region Properties

        private object _PriorityLock = new object(); // used to prevent queued messages from crossing each other in time

        /// <summary>
        /// Guards _SubscriptionCollection in GetOrCreateSubscription, AddSubscription,
        /// RemoveSubscription, PauseAllSubscription, ResumeAllSubscription and the GetSubscriptions
        /// snapshot, so the subscription thread and other callers do not change the collection
        /// while it is being enumerated.
        /// </summary>
        private object _SubscriptionLock = new object();

        /// <summary>
        /// Guards the variable collection in GetOrCreateVariable, AddVariable and ShutDown. Holding
        /// it across the has-check, create and add in GetOrCreateVariable keeps two threads from
        /// creating two variables for one name.
        /// </summary>
        private readonly object _VariableLock = new object();

        //this provides the mapping between an ID and a FDA data tag
        private VariableCollection _VariableCollection = new VariableCollection(); 

        /// <summary>
        /// Stop flag shared by the notify worker loop and the subscription thread loop. It is
        /// volatile so those threads see the write from Stop or Dispose without caching an old
        /// value; InitializeSubscriptionThread clears it before starting them.
        /// </summary>
        protected volatile bool _Isstopped;

        private string _DisplayName = string.Empty;

        /// <summary>
        /// Defaults to 1000; in this class it is only stored and returned by KeepAliveInterval.
        /// </summary>
        private int _Keepaliveinterval = 1000;

        #endregion

        #region Fields
        
        /// <summary>
        /// dictionary for enableif
        /// </summary>
        private MultiDictionary<string,SOLRELIO.UI.IControl> _EnableIfdictionary;

        /// <summary>
        /// dictionary for visibleif
        /// </summary>
        private MultiDictionary<string, SOLRELIO.UI.IControl> _VisibleIfdictionary;

        /// <summary>
        /// dictionary for includeif
        /// </summary>
        private MultiDictionary<string, SOLRELIO.UI.IControl> _IncludeIfdictionary;

        /// <summary>
        /// Variable are updated in this thread 
        /// </summary>
        protected BackgroundWorker _VariableChangeNotifyWorker;

        /// <summary>
        /// Subscriptions that the subscription thread polls. Only GetOrCreateSubscription and
        /// AddSubscription put entries here; CreateSubscription does not.
        /// </summary>
        private DeviceDataSubscriptionCollection _SubscriptionCollection;

        /// <summary>
        /// Name-keyed formatters read by GetFormatter, which falls back to the "Generic" entry for
        /// unknown names.
        /// </summary>
        private Dictionary<string, IValueFormatter> _Formatters;

        /// <summary>
        /// Validators keyed by definition name, filled by InitializeValidators and read by
        /// GetValidator; the first definition with a given name wins.
        /// </summary>
        private Dictionary<string, IValidator> _Validators;

        /// <summary>
        /// Set by InitializeConfigChangeManager; the configuration-change handler uses it to find
        /// which cache parameters to expire.
        /// </summary>
        protected IConfigChangeManager _ConfigChangeManager;

        /// <summary>
        /// cache parameter let you store the cache values
        /// </summary>
        public SOLRELIO.Cache.CachedParameterCollection _Cache;

        /// <summary>
        /// Created lazily by InitializeFeatures. While it is null, feature checks answer false and
        /// IsFeatureInitialized answers true.
        /// </summary>
        protected IFeatureManager _FeatureManager;

        /// <summary>
        /// Backing field for DeviceConfiguration, filled by InitializeUIConfiguration and read for
        /// the deviceInformationSection and snippetsSection lookups; Dispose disposes and nulls it.
        /// </summary>
        public DeviceConfiguration _Deviceconfiguration;

        protected string _DeviceName;

        /// <summary>
        /// Path that InitializeUIConfiguration loads, so it must be set before Initialize is
        /// called.
        /// </summary>
        protected string _DeviceConfigurationPath;

        private string _WidgetSetName = string.Empty;

        private int _Opmode = 0;

        /// <summary>
        /// Created lazily by InitializeFormatters; GetFormattedText returns an empty string while
        /// it is null.
        /// </summary>
        protected IFormatterManager _FormatterManager;

        /// <summary>
        /// Variables waiting for their change notification to be published
        /// </summary>
        private Queue<IVariable> _PublishChangeNotificationQueue;

        #endregion

        

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="dataSource"></param>
        public ClientFDADevice(IDPIContainer container, IDataSource dataSource,ILogger logger)
            : base(container,dataSource,logger)
        {
            // The logger is kept on this class as well as passed to the base, and every logging
            // call here goes through _Logger.
            this._Logger = logger;
            
            // The constructor only creates empty collections; no configuration is loaded and no
            // thread is started until Initialize runs.
            this.WidgetCollection = new DeviceWidgetCollection();

            this._PublishChangeNotificationQueue = new Queue<IVariable>();
            // The false argument stops a key from holding the same control twice;
            // RegisterControlWithRule also checks Contains before adding.
            this._EnableIfdictionary = new MultiDictionary<string, IControl>(false);
            this._VisibleIfdictionary = new MultiDictionary<string, IControl>(false);
            this._IncludeIfdictionary = new MultiDictionary<string, IControl>(false);
            
            this._SubscriptionCollection = new DeviceDataSubscriptionCollection();
            this._Formatters = new Dictionary<string, IValueFormatter>();
            this._Validators = new Dictionary<string, IValidator>();
            this._VariableCollection = new VariableCollection();
            this._Cache= new CachedParameterCollection();
        }

        /// <summary>
        /// Virtual so a derived device can supply its own. IsConditionValid answers false while it
        /// is null, and Dispose disposes and clears it.
        /// </summary>
        public virtual IConditionManager ConditionManager { get;set; }

        public IFeatureManager FeatureManager
        {
            get
            {
                return this._FeatureManager;
            }
        }

        /// <summary>
        /// get software version of Device Card
        /// </summary> 
        public int SoftwareVersion
        {
            get;
            set;
        }

        public  object DeviceIcon
        {
            get;
            protected set;
        }

        public object ConnectionTypeIcon { get; protected set; }

        /// <summary>
        /// No-op in this class; virtual so a subclass can supply the behaviour.
        /// </summary>
        public virtual void CloseWidgetSet()
        {

        }

        /// <summary>
        /// No-op in this class; virtual so a subclass can supply the behaviour.
        /// </summary>
        public virtual void LaunchLauncher(string launcherName)
        {
        }

        /// <summary>
        /// No-op in this class; the status collection is passed by ref so an override can add or
        /// replace entries.
        /// </summary>
        public virtual void PrepareToMainWindowClose(ref ObservableCollection<string> statusCollection)
        {
        }

        /// <summary>
        /// Gets or Sets DisplayName.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this._DisplayName;
            }
            protected set
            {
                this._DisplayName = value;
                // Raises change notification so that bindings to DisplayName refresh.
                this.OnPropertyChanged("DisplayName");
            }
        }


        public DeviceConfiguration DeviceConfiguration
        {
            get
            {
                return this._Deviceconfiguration;
            }
            set
            {
                this._Deviceconfiguration = value;
            }
        }

        /// <summary>
        /// Gets the Device Name
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this._DeviceName;
            }
        }
        /// <summary>
        /// Gets the Gets/Sets Device Configuration Path
        /// </summary>
        public string DeviceConfigurationPath
        {
            get
            {
                return this._DeviceConfigurationPath;
            }
            set
            {
                this._DeviceConfigurationPath = value;
            }
        }


        /// <summary>
        /// Gets or sets the Device operation mode
        /// </summary>
        public int OpMode
        {
            get
            {
                return this._Opmode;
            }
            set
            {
                this._Opmode = value;
            }
        }
        public int KeepAliveInterval
        {
            get
            {
                return this._Keepaliveinterval;
            }
            set
            {
                this._Keepaliveinterval = value;
            }
        }
        
        public string WidgetSetName
        {
            get
            {
                return this._WidgetSetName;
            }
            set
            {
                this._WidgetSetName = value;
            }
        }

        public IFormatterManager FormatterManager
        {
            get
            {
                return this._FormatterManager;
            }
        }
        
        /// <summary>
        /// Returns the SubscriptionCount useful for knowing current sessions.
        /// </summary>
        public int SubscriptionCount
        {
            get
            {
                return this._SubscriptionCollection.Count;
            }
        }

        /// <summary>
        /// Gets the Enumeration definition from the Device Configuration file based on the name provided
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EnumerationDefinition GetEnumeration(string name)
        {
            // Looks the name up in FDADeviceConfiguration, not in the UI DeviceConfiguration.
            return this.FDADeviceConfiguration.GetEnumeration(name);
            
        }

        #endregion
       
        /// <summary>
        /// Two devices are equal when their DeviceID values are equal; null or any other type gives
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherDevice = obj as ClientFDADevice;
            if (otherDevice != null)
            {
                if (otherDevice.DeviceID == this.DeviceID)
                {
                    return true;
                }
            }
            return false;
        }

        public void RemoveAllWidgets()
        {
            WidgetCollection.Clear();
        }

        public virtual bool IsFeatureEnabled(string name)
        {
            // False while no feature manager exists, so controls evaluated before
            // InitializeFeatures read as not enabled.
            return _FeatureManager != null && _FeatureManager.IsFeatureEnabled(name);
        }

        public virtual bool IsFeatureSetMatch(string expressionString)
        {
            // Evaluates a whole EnableIf, VisibleIf or IncludeIf expression. It answers false
            // while no feature manager exists, which disables or hides the dependent controls.
            return _FeatureManager != null && _FeatureManager.IsFeatureSetMatch(expressionString);
        }

        /// <summary>
        /// Walks name, configuration, section, element and type in turn and returns null at the
        /// first missing step, including an empty name or an element that is not a
        /// VariableDefinition.
        /// </summary>
        public SOLRELIO.Common.VariableDefinition GetVariableDefinition(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (this._FDADeviceConfiguration == null)
            {
                return null;
            }

            var section = this.FDADeviceConfiguration.GetSection("variableSection");
            if (section == null)
            {
                return null;
            }

            var element = section.GetElement(name);
            if (element == null || !(element is VariableDefinition))
            {
                return null;
            }

            return element as VariableDefinition;
        }

        public T ConvertTo<T>(object sourceValue) where T : IConvertible
        {
            // Convert.ChangeType throws when the value cannot be converted: the string "abc" to
            // int gives a FormatException, and a type with no conversion gives an
            // InvalidCastException.
            return (T)Convert.ChangeType(sourceValue, typeof(T));
        }

        /// <summary>
        /// Reads the value from inmemeory variable collection and converts to required type
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public T ReadValue<T>(string itemName) where T : IConvertible
        {
            // An empty name, a Bad read or a null value all yield 0 converted to T, for example 0
            // for int, false for bool and "0" for string. Callers therefore cannot tell a real
            // zero from a failed read.
            if (string.IsNullOrEmpty(itemName))
            {
                return ConvertTo<T>(0);
            }

            object value = null;
            // Goes through Read(string, out object), which also refreshes the cached variable for
            // this name before the value is converted.
            StatusCode status = this.Read(itemName, out value);
            if (StatusCode.IsGood(status) && value != null)
            {
                return ConvertTo<T>(value);
            }

            return ConvertTo<T>(0);
        }

        public bool IsDeviceValueEqualsTo<T>(string itemName, T value) where T : IConvertible,IComparable
        {
            // Equal when the given value's CompareTo against the converted device value returns 0,
            // for example 5 against a device reading of 5.
            return value.CompareTo(ReadValue<T>(itemName)) == 0;
        }

        public bool IsDeviceValueGreaterThan<T>(string itemName, T value) where T : IConvertible,IComparable
        {
            // The device value is on the right of CompareTo, so the sign reads inverted. Value 5
            // and device 7 give 5.CompareTo(7) < 0, which is true and means the device value is
            // greater.
            return value.CompareTo(ReadValue<T>(itemName))<0;
        }

        public bool IsDeviceValueLessorThan<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is less than the given value: value 5 and device 3 give
            // 5.CompareTo(3) > 0.
            return value.CompareTo(ReadValue<T>(itemName)) > 0;
        }

        public bool IsDeviceValueGreaterThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is greater than or equal to the given value: 5 against 5
            // gives 0, and 5 against 8 gives a negative result.
            return value.CompareTo(ReadValue<T>(itemName)) <= 0;
        }

        public bool IsDeviceValueLessorThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable
        {
            // True when the device value is less than or equal to the given value: 5 against 3
            // gives a positive result, and 5 against 5 gives 0.
            return value.CompareTo(ReadValue<T>(itemName)) >= 0;
        }

       

        #region public methods
        /// <summary>
        /// Setting _Isstopped ends both background loops on their next pass. All subscriptions are
        /// then removed from the collection and unsubscribed.
        /// </summary>
        public void Stop()
        {
            this._Isstopped = true;
            this.RemoveAllSubscription();
        }
         
        /// <summary>
        /// This method is where all controls will be registered to the device
        /// </summary>
        /// <param name="control"></param>
        public void RegisterControlWithRule(SOLRELIO.UI.IControl control)
        {
            // Controls with no Definition are never indexed, so feature changes never touch them.
            if (control.Definition != null)
            {
                ExpressionParser parser;
                // Each expression is parsed only to collect the feature names it references, and
                // the control is indexed under every one. An EnableIf naming features A and B puts
                // the control under keys A and B, so a change to either re-evaluates it.
                if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                {
                    parser = new ExpressionParser(control.Definition.EnableIf);
                    foreach (string feature in parser.FeatureList)
                    {
                        if (!this._EnableIfdictionary.Contains(feature, control))
                        {
                            this._EnableIfdictionary.Add(feature, control);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                {
                    parser = new ExpressionParser(control.Definition.VisibleIf);
                    foreach (string feature in parser.FeatureList)
                    {
                        if (!this._VisibleIfdictionary.Contains(feature, control))
                        {
                            this._VisibleIfdictionary.Add(feature, control);
                        }
                    }
                }


                if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                {
                    parser = new ExpressionParser(control.Definition.IncludeIf);
                    foreach (string feature in parser.FeatureList)
                    {
                        if (!this._IncludeIfdictionary.Contains(feature, control))
                        {
                            this._IncludeIfdictionary.Add(feature, control);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates every registered control against the current features. Values enumerates
        /// each key's entries, so a control indexed under several features is evaluated once per
        /// feature, with the same result each time.
        /// </summary>
        public void RefreshControl()
        {
            if (this._EnableIfdictionary != null)
            {
                foreach (IControl control in this._EnableIfdictionary.Values)
                {
                    if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                    {
                        control.Enabled = this.IsFeatureSetMatch(control.Definition.EnableIf);
                    }
                }
            }

            // IncludeIf and VisibleIf both set Visible. VisibleIf is applied last in this method,
            // so for a control with both expressions its VisibleIf result is the one that stays.
            if (this._IncludeIfdictionary != null)
            {
                foreach (IControl control in this._IncludeIfdictionary.Values)
                {
                    if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                    {
                        control.Visible = this.IsFeatureSetMatch(control.Definition.IncludeIf);
                    }
                }
            }

            if (this._VisibleIfdictionary != null)
            {
                foreach (IControl control in this._VisibleIfdictionary.Values)
                {
                    if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                    {
                        control.Visible = this.IsFeatureSetMatch(control.Definition.VisibleIf);
                    }
                }
            }

        }

        /// <summary>
        /// With localizedString true, msgContent is shown as passed and only the title is looked up
        /// in ResourceProvider; otherwise both are treated as resource keys.
        /// </summary>
        public virtual SOLRELIOMessageBoxResults ShowUserDialog(string msgContent, string title, SOLRELIOMessageBoxButtons msgBoxBtn,
            MessageBoxImage msgImage, SOLRELIOMessageBoxDefaultButton defaultBtn,bool localizedString=false) {
            SOLRELIOMessageBoxResults msgResult = SOLRELIOMessageBoxResults.None;
            if (localizedString)
            {
                msgResult = SOLRELIO.Windows.SOLRELIOMessageBox.Show(msgContent, ResourceProvider.GetString(title), msgBoxBtn, msgImage);
            }
            else
            {
                msgResult = SOLRELIO.Windows.SOLRELIOMessageBox.Show(ResourceProvider.GetString(msgContent), ResourceProvider.GetString(title), msgBoxBtn, msgImage);
            }
            return msgResult;
        }

        /// <summary>
        /// Only controls indexed under the changed feature names are touched. Each one is
        /// re-evaluated against its full expression, because the other features it names still
        /// count.
        /// </summary>
        public void RefreshControlsOnFeatureChanged(List<string> features)
        {
            foreach (string feature in features)
            {
                if (!string.IsNullOrEmpty(feature))
                {
                    if (this._EnableIfdictionary.ContainsKey(feature))
                    {
                        foreach (IControl control in this._EnableIfdictionary[feature])
                        {
                            if (control != null)
                            {
                                if (control.Definition != null)
                                {
                                    if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                                    {
                                        control.Enabled = this.IsFeatureSetMatch(control.Definition.EnableIf);
                                    }
                                }
                            }
                        }
                    }


                    if (this._VisibleIfdictionary.ContainsKey(feature))
                    {
                        foreach (IControl control in this._VisibleIfdictionary[feature])
                        {
                            if (control != null)
                            {
                                if (control.Definition != null)
                                {
                                    if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                                    {
                                        control.Visible = this.IsFeatureSetMatch(control.Definition.VisibleIf);
                                    }
                                }
                            }
                        }
                    }

                    // Include runs after Visible in this method, so a control with both IncludeIf
                    // and VisibleIf keeps its IncludeIf result here.
                    if (this._IncludeIfdictionary.ContainsKey(feature))
                    {
                        foreach (IControl control in this._IncludeIfdictionary[feature])
                        {
                            if (control != null)
                            {
                                if (control.Definition != null)
                                {
                                    if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                                    {
                                        control.Visible = this.IsFeatureSetMatch(control.Definition.IncludeIf);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reparses the control's expressions to find the keys it was indexed under. Definition
        /// therefore has to hold the same EnableIf, VisibleIf and IncludeIf text as when
        /// RegisterControlWithRule ran.
        /// </summary>
        public void RemoveControl(IControl control)
        {
            // Returns without removing anything if any of the three dictionaries is gone, for
            // example after Dispose has nulled them.
            if (null == _EnableIfdictionary || null == this._EnableIfdictionary.Values)
                return;
            if (null == this._VisibleIfdictionary || null == this._VisibleIfdictionary.Values)
                return;
            if (null == this._IncludeIfdictionary || null == this._IncludeIfdictionary.Values)
                return;

            if (this._EnableIfdictionary.Values.Contains(control))
            {
                if (control.Definition != null)
                {
                    if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                    {
                        ExpressionParser parser = new ExpressionParser(control.Definition.EnableIf);
                        foreach (string feature in parser.FeatureList)
                        {
                            if (this._EnableIfdictionary.Contains(feature, control))
                            {
                                // A failed removal is only logged at debug level, and removal
                                // continues with the remaining features.
                                if (!this._EnableIfdictionary.Remove(feature, control))
                                {
                                    this._Logger.Debug(string.Format("ClientFDADevice::RemoveControl: Failed to remove the Control {0} from the Enable If dictionary", control.Definition.Name));
                                }
                            }
                        }
                    }
                }
            }
            if (this._VisibleIfdictionary.Values.Contains(control))
            {
                if (control.Definition != null)
                {
                    if (!string.IsNullOrEmpty(control.Definition.VisibleIf))
                    {
                        ExpressionParser parser = new ExpressionParser(control.Definition.VisibleIf);
                        foreach (string feature in parser.FeatureList)
                        {
                            if (this._VisibleIfdictionary.Contains(feature, control))
                            {
                                if (!this._VisibleIfdictionary.Remove(feature, control))
                                {
                                    this._Logger.Debug(string.Format("ClientFDADevice::RemoveControl: Failed to remove the Control {0} from the Visible If dictionary", control.Definition.Name));
                                }
                            }
                        }
                    }
                }
            }
            if (this._IncludeIfdictionary.Values.Contains(control))
            {
                if (control.Definition != null)
                {
                    if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                    {
                        ExpressionParser parser = new ExpressionParser(control.Definition.IncludeIf);
                        foreach (string feature in parser.FeatureList)
                        {
                            if (this._IncludeIfdictionary.Contains(feature, control))
                            {
                                if (!this._IncludeIfdictionary.Remove(feature, control))
                                {
                                    this._Logger.Debug(string.Format("ClientFDADevice::RemoveControl: Failed to remove the Control {0} from the Include If dictionary", control.Definition.Name));
                                }
                            }
                        }
                    }
                }
            }
        }
    

        /// <summary>
        /// Builds a data item for a configured variable. The variable definition's TypeOf names the
        /// concrete type, and a container is loaded with the logger, definition, this device and
        /// resource provider as named instances before resolving that type as IDataItem.
        /// </summary>
        public DataItem CreateBindableDataItem(string dataItemName)
        {
            if (!string.IsNullOrEmpty(dataItemName))
            {
                IDataItem bindableDataItem = null;
                
                var target = this.GetVariableDefinition(dataItemName);
                if(target == null)
                {
                    _Logger.Error("Could not found data item definition for "+dataItemName);
                    // An unknown name is logged and returns null; an empty name returns null
                    // without logging.
                    return null;
                }

                Type dataItemType = this.FDADeviceConfiguration.GetConfigElementType(target.TypeOf);
               
                CompactContainer container = new CompactContainer();
                container.AddComponentInstance("logger", typeof(ILogger), this._Logger);
                container.AddComponentInstance("dataItemDefinition", typeof(VariableDefinition), target);
                container.AddComponentInstance("device", typeof(IDevice), this);
                container.AddComponentInstance("stringProvider", typeof(IResourceProvider), this.ResourceProvider);
                container.AddComponent("IBindableDataItem",typeof(IDataItem),dataItemType);

                try
                {
                    // A resolve failure is logged and leaves bindableDataItem null.
                    bindableDataItem = container.Resolve<IDataItem>();   
                }
                catch (Exception ex)
                {
                    _Logger.Exception("Error while creating BindableDataItem: " + dataItemName, ex);  
                }

                // The as-cast also yields null when the resolved item is an IDataItem that does
                // not derive from DataItem.
                return bindableDataItem as DataItem;
            }

            return null;
        }

        #endregion
        #region Initialize    
        public void InitializeFeatures()
        {
            // The manager is created only once; later calls re-run Initialize on the existing
            // manager.
            if (this._FeatureManager == null)
            {
                this._FeatureManager = new SOLRELIO.Feature.FeatureManager(this,this._Logger);
            }
            
            this._FeatureManager.Initialize();
        }

        /// <summary>
        /// Initializes the configuration change manager.
        /// </summary>
        /// <param name="changeManager">The change manager.</param>
        public virtual void InitializeConfigChangeManager(IConfigChangeManager changeManager)
        {
            // A null manager is ignored, and any earlier manager stays in place.
            if (changeManager == null)
            {
                return;
            }

            this._ConfigChangeManager = changeManager;
            changeManager.Initialize();

            // From here on, each configuration change runs
            // ChangeManager_DeviceConfigurtionChanged, which expires cache data and then notifies
            // widgets.
            changeManager.DeviceConfigurtionChanged += this.ChangeManager_DeviceConfigurtionChanged;
        }
        
        #endregion
        /// <summary>
        /// Handles the DeviceConfigurtionChanged event of the ConfigChangeManager control.
        /// </summary>
        /// <param name="counterParameter">The counter parameter.</param>
        private bool ChangeManager_DeviceConfigurtionChanged(string counterParameter)
        {
            // Returns whether cache expiry succeeded. When _ConfigChangeManager is null nothing is
            // expired and status stays false, but widgets are still notified.
            bool status = false;
            if (this._ConfigChangeManager!=null)
            {
                var paramList = this._ConfigChangeManager.GetChangeCounterParameters(counterParameter);
                
                // A null parameter list for the counter expires the whole cache; otherwise only
                // the listed parameters expire, so a counter mapped to two parameters expires just
                // those two.
                status = paramList == null ? this.ExpireCache() : this.ExpireCacheParameters(paramList);

                // On failure the method returns before the widget loop, so widgets are not told
                // about the change.
                if (!status)
                {
                    this._Logger.Error(string.Format("ClientDevice::OnDeviceConfigurationChanged:Failed to expire the cache data for the group {0},", counterParameter));
                    return status;
                }
            }
            
            // Widgets are notified only after expiry has been done, so any re-read they make from
            // their handlers meets the expired cache.
            if (this.WidgetCollection != null)
            {
                foreach (IWidgetController widget in this.WidgetCollection)
                {
                    if (widget != null)
                    {
                        widget.OnDeviceConfigurationChanged();
                    }
                }
            }
            
            return status;
        }

        public bool IsFeatureInitialized()
        {
            // True when no feature manager exists; otherwise the manager is asked whether every
            // feature is initialized.
            return this._FeatureManager == null || this._FeatureManager.IsAllFeaturesInitialized();
        }

        #region Process/Target merge changes

        /// <summary>
        /// Gets the Device info definition from the DeviceInformation section
        /// </summary>
        public SOLRELIO.Common.DeviceInformationDefinition DeviceInformation
        {
            get
            {
                // Reads from the UI DeviceConfiguration, not the FDA configuration. The result is
                // null when the section is missing or its DeviceInformation element has another
                // type.
                SOLRELIO.Configuration.Section section = this.DeviceConfiguration.GetSection("deviceInformationSection");
                if (section != null)
                {
                    SOLRELIO.Common.DeviceInformationDefinition deviceInformation = section.GetElement("DeviceInformation") as SOLRELIO.Common.DeviceInformationDefinition;
                    return deviceInformation;
                }
                return null;
            }
        }

        #endregion

        public SOLRELIO.Common.ControlDefinition GetSnippetDefinition(string name)
        {
            // Null when the snippetsSection is missing or the named element is not a
            // ControlDefinition.
            SOLRELIO.Configuration.Section section = this.DeviceConfiguration.GetSection("snippetsSection");
            if (section != null)
            {
                return section.GetElement(name) as SOLRELIO.Common.ControlDefinition;
            }
            return null;
        }

      

        public virtual void Initialize()
        {
            // Configuration is loaded before the worker and subscription thread start.
            // InitializeValidators, run later, reads the validatorSection and does nothing if the
            // FDA configuration is still null.
            InitializeDeviceConfiguration();
            InitializeUIConfiguration();
            InitializeSubscriptionThread();
            
            InitializeFormatters();
            InitializeValidators();
            InitializeFeatures();
        }

        /// <summary>
        /// Initializes and loads the Device/Channel configuration
        /// </summary>
        public virtual void InitializeUIConfiguration()
        {
            try
            {
                // The new configuration is assigned before Load. If Load throws, the exception is
                // only logged and the field keeps a configuration that did not finish loading.
                this._Deviceconfiguration = new DeviceConfiguration(this.TypeLoader,this._Logger);
                this._Logger.Info("Loading Device Configuration " + this._DeviceConfigurationPath);
                this._Deviceconfiguration.Load(this._DeviceConfigurationPath);
            }
            catch (Exception e)
            {
                this._Logger.Exception("Failed to load device application configuration file" + this._DeviceConfigurationPath, e);
            }
        }

        public virtual void InitializeSubscriptionThread()
        {
            // The stop flag is cleared first so both loops enter their while condition; calling
            // this again after Stop starts a new worker and thread.
            this._Isstopped = false;

            // ProgressChanged is raised through the synchronization context captured by
            // RunWorkerAsync. When this runs on the UI thread, FireValueChanged for queued
            // variables therefore runs on the UI thread.
            this._VariableChangeNotifyWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            this._VariableChangeNotifyWorker.WorkerReportsProgress = true;
            this._VariableChangeNotifyWorker.DoWork += this._VariableChangeNotifyWorker_DoWork;
            this._VariableChangeNotifyWorker.ProgressChanged += this._VariableChangeNotifyWorker_ProgressChanged;
            this._VariableChangeNotifyWorker.RunWorkerAsync();

            // A new Thread is a foreground thread by default and runs SubscriptionThread until
            // _Isstopped is set. The GUID in its name keeps the threads of several devices apart.
            Thread _SubscriptionThread = new Thread(this.SubscriptionThread);
            _SubscriptionThread.Name = "Subscription Thread:" + Guid.NewGuid().ToString();
            _SubscriptionThread.Start();
        }
        
        public virtual void LoadWidget() { }

        /// <summary>
        /// Variables waiting for their change notification to be published
        /// </summary>
        public Queue<IVariable> PublishChangeNotificationQueue
        {
            get
            {
                return this._PublishChangeNotificationQueue;
            }
            set
            {
                this._PublishChangeNotificationQueue = value;
            }
        }
        
        /// <summary>
        /// Runs on a pool thread. Each pass either hands one queued variable to ReportProgress and
        /// sleeps 1 ms, or, when the queue is empty, checks the 4000 ms timer and sleeps 3 ms. The
        /// loop ends only when _Isstopped is set; it does not check for cancellation.
        /// </summary>
        protected virtual void _VariableChangeNotifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
           
            HiPerfTimer deviceCommunicationTimer = new HiPerfTimer();
            int deviceCommunicationMsec = 4000;
            deviceCommunicationTimer.Start(deviceCommunicationMsec);
           
            while (!this._Isstopped)
            {
                if (this.PublishChangeNotificationQueue != null && this.PublishChangeNotificationQueue.Count > 0)
                {
                    // Only one variable is taken per pass, so a burst of 50 changes takes at least
                    // 50 passes of about 1 ms each to publish.
                    IVariable variable = this.PublishChangeNotificationQueue.Dequeue();
                    this._VariableChangeNotifyWorker.ReportProgress(0, variable);
                    Thread.Sleep(1);
                }
                else
                {
                    #region DeviceCommunicationMsec
                    // Communication status is polled only while the queue is empty, so a queue
                    // that stays busy delays the poll past 4000 ms.
                    if (deviceCommunicationTimer.IsExpired)
                    {
                        if (this.DataSource != null)
                        {
                            int state = this.DataSource.GetCommunicationStatus();
                            // The polled status goes into the variable named
                            // DeviceCommunicationStatus, which is created on first use. Its change
                            // is fired here on the worker thread, not through ReportProgress.
                            IVariable communicationToDevice = this.GetOrCreateVariable("DeviceCommunicationStatus");
                            if (communicationToDevice != null)
                            {
                                communicationToDevice.UpdateValue(state);
                                communicationToDevice.FireValueChanged();
                            }
                        }
                        // The timer restarts after each expiry whether or not a data source
                        // exists, giving at most one check per 4000 ms.
                        deviceCommunicationTimer.Start(deviceCommunicationMsec);
                    }
                    #endregion

                    Thread.Sleep(3);
                }
            }
        }

        /// <summary>
        /// Runs wherever ProgressChanged is delivered. Any exception from a value-changed listener
        /// is logged as fatal and not rethrown, so later queued variables still get published.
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
                this._Logger.Fatal(" Exception in Variable Change " + ex.Message);
            }
        }

        /// <summary>
        /// Creates the formatter manager once and returns the result of its Initialize.
        /// </summary>
        protected virtual bool InitializeFormatters()
        {
            if (this._FormatterManager == null)
            {
                this._FormatterManager = new FormatterManager(this,this._Logger);
            }

            return this._FormatterManager.Initialize();
        }
        

        /// <summary>
        /// Builds one validator per validatorSection child. A type that does not load or does not
        /// implement IValidator is skipped, and a name already present keeps its first validator.
        /// </summary>
        protected void InitializeValidators()
        {
            SOLRELIO.Configuration.Section section = null;

            if (this._FDADeviceConfiguration != null)
                section = this._FDADeviceConfiguration.GetSection("validatorSection");

            if (section == null)
                return;

            // The foreach casts each child to ValidatorDefinition, so a child of any other type
            // throws InvalidCastException.
            foreach (ValidatorDefinition validatorDefinition in section.Children)
            {
                if (validatorDefinition == null)
                    continue;
                if (this._Validators.ContainsKey(validatorDefinition.Name))
                    continue;

                Type type = this._TypeLoader.LoadType(validatorDefinition.Type);
                if (type != null )
                {
                    // Activator.CreateInstance needs a public parameterless constructor. The
                    // device is assigned before InitializeValidator so that the validator can
                    // reach it during initialization.
                    IValidator validator = Activator.CreateInstance(type) as IValidator;
                    if (validator != null)
                    {
                        validator.Device = this;
                        validator.InitializeValidator();
                        this._Validators[validatorDefinition.Name]= validator;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Follows the item's Unit property to the name of the item that holds its unit and reads
        /// that item instead; an item whose Unit value is X is answered by reading X. Without a tag
        /// or a Unit element it returns Bad with a null value.
        /// </summary>
        public StatusCode ReadUnitValueForDataItem(OperationContext context, Item item, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");
            FDAVariableDefinition dataItemTag = this.FDADeviceConfiguration.GetDataItemTag(item.Name);

            if (dataItemTag != null && dataItemTag.ContainsElement("Unit"))
            {
                PropertyDefinition unitDef = dataItemTag.GetElement("Unit") as PropertyDefinition;
                return this.ReadUnitItem(context,new Item(unitDef.Value), out value, out diagnosticInfo);
            }

            value = null;
            diagnosticInfo = new DiagnosticInfo();
            return StatusCode.Bad;
        }

        /// <summary>
        /// Reads the unit value, then follows the unit item's Enum property to an enum definition
        /// and picks the child whose Value equals the reading. The read status is returned even
        /// when no child matches, and enumDataValue then stays null.
        /// </summary>
        public StatusCode ReadUnitEnumItemForDataItem(OperationContext context, Item item, out EnumItem enumDataValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");
            StatusCode status = StatusCode.Bad;
            enumDataValue = null;
            diagnosticInfo = null;
            
            ItemValueResult value = null;
            FDAVariableDefinition dataItemTag = this.FDADeviceConfiguration.GetDataItemTag(item.Name);
            status = ReadUnitValueForDataItem(context,item, out value, out diagnosticInfo);

            if (StatusCode.IsGood(status) && value != null && dataItemTag != null && dataItemTag.ContainsElement("Unit"))
            {
                PropertyDefinition unitDef = dataItemTag.GetElement("Unit") as PropertyDefinition;
                var unitItem = this.FDADeviceConfiguration.GetDataItemTag(unitDef.Value);

                if (unitItem != null && unitItem.ContainsElement("Enum"))
                {
                    PropertyDefinition unitEnumDef = unitItem.GetElement("Enum") as PropertyDefinition;
                    EnumVariableDefinition enumDef = this.FDADeviceConfiguration.GetDataItemTag(unitEnumDef.Value) as EnumVariableDefinition;

                    if (enumDef != null)
                    {
                        ElementDefinition elementDef = null;
                        foreach (ElementDefinition definition in enumDef.Children)
                        {
                            // Values are compared as strings, so a numeric reading of 3 matches a
                            // child whose configured Value is 3 whatever its stored type; the
                            // first match wins.
                            if (definition.Value.ToString() == value.Value.ToString())
                            {
                                elementDef = definition;
                                break;
                            }
                        }
                        if (elementDef != null)
                        {
                            enumDataValue = new EnumItem(elementDef.Name, elementDef.Value, elementDef.Label, this._Logger);
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Delegates to the collection Read, so the unit value is also stored in the variable
        /// collection.
        /// </summary>
        public StatusCode ReadUnitItem(OperationContext context, Item item, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(item, "item");
            
            StatusCode status = StatusCode.Bad;
            
            FDAVariableDefinition dataItemTag = this.FDADeviceConfiguration.GetDataItemTag(item.Name);
            
            return this.Read(context, item, out value, out diagnosticInfo);
        }
        
        /// <summary>
        /// Write API to writedown the data value and also updates the In-Momroy cache (VariableDefinition)
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="resultCollection"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <returns></returns>
        public virtual StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode status = StatusCode.Good;

            diagnosticInfoCollection = new DiagnosticInfoCollection();
            resultCollection = new ItemResultCollection();
            // The result and diagnostic arrays are sized to the request and passed by ref for the
            // data source to fill.
            ItemResult[] results = new ItemResult[itemsToWrite.Count];
            DiagnosticInfo[] diagnosticInfos = new DiagnosticInfo[itemsToWrite.Count];

            // Priority is forced to 1 on the caller's own context object before the data source
            // write.
            context.Priority = 1;

            status = this._DataSource.Write(context,itemsToWrite, ref results, ref diagnosticInfos);
            
            // Results are copied into resultCollection before the variable update, which uses them
            // to decide which variables to change.
            foreach (ItemResult result in results)
            {
                resultCollection.Add(result);
            }
            
            //Write to variables
            this.UpdateVariableCollection(itemsToWrite, resultCollection);
            
            foreach (DiagnosticInfo info in diagnosticInfos)
            {
                diagnosticInfoCollection.Add(info);
            }

            return status;
        }

        /// <summary>
        /// Read API to read the item/itemcollection value from device.
        /// Also updates the in-memomry cache (VariableDefinition)
        /// </summary>
        /// <param name="itemsToRead"></param>
        /// <param name="valueResultCollection"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context,ItemCollection itemsToRead, out ItemValueResultCollection valueResultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Returns only non-null, named results. Each one also creates or refreshes its
            // variable, so the variable collection holds the last value read for every name.
            StatusCode status = StatusCode.Good;
            
            valueResultCollection = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            ItemValueResult[] valueResults = new ItemValueResult[itemsToRead.Count];
            DiagnosticInfo[] diagnosticInfos = new DiagnosticInfo[itemsToRead.Count];

            try
            {
                // A throwing data source is logged and reported as Bad. The result arrays then
                // keep their pre-sized content, and null result entries are skipped below.
                status = this._DataSource.Read(context, itemsToRead, out valueResults, out diagnosticInfos);
            }
            catch (Exception e)
            {
                status = StatusCode.Bad;
                this._Logger.Exception("Error _DataSource.Read " + itemsToRead.ToString(), e);
            }
            
            foreach (ItemValueResult result in valueResults)
            {
                if (result != null && !string.IsNullOrEmpty(result.Name))
                {
                    // GetOrCreateVariable adds a variable for any name the data source returns, so
                    // the collection grows with every distinct name that is read.
                    IVariable variable = this.GetOrCreateVariable(result.Name);
                    
                    if (variable != null)
                    {
                        // No FireValueChanged is called on the read path, unlike
                        // UpdateVariableCollection for writes.
                        variable.UpdateValue(result);
                    }

                    valueResultCollection.Add(result);
                }
            }

            foreach (DiagnosticInfo di in diagnosticInfos)
            {
                diagnosticInfoCollection.Add(di);
            }

            return status;
        }

        

        /// <summary>
        /// Single-item wrapper that builds a one-item collection, reads it with a fresh
        /// OperationContext and returns the first value. The name check runs before the try, so
        /// anything it throws for an empty name is not turned into a status.
        /// </summary>
        public StatusCode Read(string FDAName, out object value)
        {
            Guard.StringNotNullOrEmpty(FDAName, "FDAName");
            DiagnosticInfoCollection errors;
            ItemValueResultCollection items;
            ItemCollection itemCollection = new ItemCollection();
            StatusCode status = StatusCode.Bad;
            value = null;
            try
            {
                Item item = new Item();
                item.Name = FDAName;
                itemCollection.Add(item);
                value = null;
                status = Read(new OperationContext(), itemCollection, out items, out errors);

                if (StatusCode.IsGood(status) && items != null && items[0] != null)
                {
                    value = items[0].Value;
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                // Range errors get their own status code and any other exception gives Bad. Both
                // are logged, and value stays null.
                status = new StatusCode(5102);
                this._Logger.Exception("Error while reading items " + itemCollection.ToString(), e);
            }
            catch (Exception e)
            {
                status = StatusCode.Bad;
                this._Logger.Exception("Error while reading items " + itemCollection.ToString(), e);
            }

            return status;
        }

        /// <summary>
        /// Writes one value with priority 1. When a result comes back, that item's own status
        /// replaces the call status, so a Good transport status with a Bad item result returns Bad.
        /// </summary>
        public StatusCode Write(string FDAName, object value)
        {
            Guard.StringNotNullOrEmpty(FDAName, "FDAName");
            ItemValueCollection collection = new ItemValueCollection();
            ItemResultCollection results;
            DiagnosticInfoCollection errors;
            StatusCode status = StatusCode.Bad;

            ItemValue itemValue = new ItemValue();
            itemValue.Name = FDAName;
            itemValue.Value = value;
            collection.Add(itemValue);

            status = this.Write(new OperationContext() {Priority = 1}, collection, out results, out errors);
            if (results.Count > 0)
            {
                status = results[0].StatusCode;
            }

            return status;
        }

        /// <summary>
        /// Disconnects the data source and expires its cache before ShutDown disposes the
        /// variables.
        /// </summary>
        public void Disconnect()
        {
            if (this._DataSource!=null)
            {
                this._DataSource.Disconnect();
                this._DataSource.ExpireCache();
            }
            this.ShutDown();
        }

        /// <summary>
        /// Shut Down the data source critical section
        /// </summary>
        public virtual void ShutDown()
        {
            // Every variable is closed and disposed, and then the collection is set to null. From
            // then on HasVariable is false and AddVariable stores nothing, so GetOrCreateVariable
            // returns a new, unstored variable on each call.
            lock (this._VariableLock)
            {
                if (this._VariableCollection!=null)
                {
                    foreach (IVariable variable in this._VariableCollection)
                    {
                        variable.Close();
                        variable.Dispose();
                    }

                    this._VariableCollection.Clear();
                    this._VariableCollection = null;
                }
            }

           
            // The feature manager is disposed and cleared here as well as in Dispose; Dispose
            // skips it once it is null.
            if (this._FeatureManager != null)
            {
                this._FeatureManager.Dispose();
                this._FeatureManager = null;
            }
        }

        /// <summary>
        /// The data source calls back on completion: results update the variable collection before
        /// the caller's callback runs. Exceptions from either step are caught and dropped, and a
        /// null response is logged without calling the caller's callback.
        /// </summary>
        public IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            IAsyncResult result = this._DataSource.ReadAsync(context, itemsToRead, 
                delegate(ReadResponse readResponse)
            {
                try
                {
                    if (readResponse != null)
                    {
                        this.UpdateVariableCollection(readResponse.ResultCollection);
                        deviceReadcallback(readResponse);
                    }
                    else
                    {
                        this._Logger.Error("ClientFDADevice:ReadAsync.Response is null");
                    }
                }
                catch (Exception)
                {
                }
            }
            );

            return result;
        }

        /// <summary>
        /// Skips null and unnamed results; values are stored without firing change notification.
        /// </summary>
        public void UpdateVariableCollection(ItemValueResultCollection resultCollection)
        {
            if (resultCollection == null)
            {
                return;
            }

            foreach (ItemValueResult itemValueResult in resultCollection)
            {
                if (itemValueResult != null && !string.IsNullOrEmpty(itemValueResult.Name))
                {
                    IVariable variable = this.GetOrCreateVariable(itemValueResult.Name);
                    if (variable != null)
                    {
                        variable.UpdateValue(itemValueResult);
                    }
                }
            }
        }

        public void CancelRequests(string sessionID)
        {
            this._DataSource.CancelRequests(sessionID);
        }

        /// <summary>
        /// Priority is set on the caller's context even when there is no data source and null is
        /// returned.
        /// </summary>
        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWriteCallback)
        {
            context.Priority = 1;
            if (this._DataSource == null)
            {
                return null;
            }

            IAsyncResult result = this._DataSource.WriteAsync(context,itemsToWrite,
                delegate(WriteResponse writeResponse)
            {
                // The caller's callback runs only when both the response and its result collection
                // exist, and the variables are updated first.
                if (writeResponse!=null && writeResponse.ResultCollection!=null)
                {
                    this.UpdateVariableCollection(itemsToWrite, writeResponse.ResultCollection);                    
                    deviceWriteCallback(writeResponse);
                }
            }
            );

            return result;
        }

        /// <summary>
        /// For each successful result that has a variable definition, stores the value that was
        /// sent, not one read back, and fires a change immediately on the calling thread. Failed
        /// items, items without a definition and null values leave variables untouched.
        /// </summary>
        public void UpdateVariableCollection(ItemValueCollection itemsToWrite, ItemResultCollection results)
        {
            foreach (ItemResult itemResult in results)
            {
                if (itemResult != null && StatusCode.IsGood(itemResult.StatusCode))
                {
                    Common.VariableDefinition varDef = this.GetVariableDefinition(itemResult.Name);
                    if (varDef != null)
                    {
                        IVariable variable = this.GetOrCreateVariable(itemResult.Name);
                        if (variable != null && itemsToWrite.Contains(itemResult.Name))
                        {
                            if (itemsToWrite[itemResult.Name].Value != null)
                            {
                                variable.UpdateValue(itemsToWrite[itemResult.Name].Value);
                                variable.FireValueChanged();
                            }
                        }
                    }


                }
            }
        }
        
        public IDeviceDataSubscription CreateSubscription()
        {
            // The name defaults to a new GUID string. Subscriptions made by these overloads are
            // not added to the collection, so the subscription thread does not run them until
            // AddSubscription is called.
            return this.CreateSubscription(Guid.NewGuid().ToString());
        }

        public IDeviceDataSubscription CreateSubscription(string name)
        {
            IDeviceDataSubscription subscription = new DeviceDataIntervalSubscription(name,this);
            return subscription;
        }

        public IDeviceDataSubscription CreateSubscription(string name, string sessionID)
        {
            IDeviceDataSubscription subscription = new DeviceDataIntervalSubscription(name,this,sessionID);
            return subscription;
        }
        
        public IDeviceDataSubscription GetOrCreateSubscription(string name)
        {
            // Lookup and add happen under one lock, so concurrent callers with the same name share
            // one subscription.
            lock (_SubscriptionLock)
            {
                if (this._SubscriptionCollection.Contains(name))
                {
                    return GetSubscription(name);
                }
                
                IDeviceDataSubscription subscription = new DeviceDataIntervalSubscription(name, this);
                this.AddSubscription(subscription);
                return subscription;
            }
        }

        public void AddSubscription(IDeviceDataSubscription subscription)
        {
            lock (_SubscriptionLock)
            {
                // Duplicates are ignored, so adding the same subscription twice leaves a single
                // entry.
                if (!this._SubscriptionCollection.Contains(subscription))
                {
                    this._SubscriptionCollection.Add(subscription);
                }
            }
        }

        public IDeviceDataSubscription GetSubscription(string name)
        {
            // Null when the name is unknown or after Dispose has cleared the collection.
            if (this._SubscriptionCollection != null && this._SubscriptionCollection.Contains(name))
            {
                return this._SubscriptionCollection[name];
            }
            return null;
        }

        /// <summary>
        /// Unsubscribe is called even when the subscription was not in the collection. Any
        /// exception is logged and not rethrown.
        /// </summary>
        public void RemoveSubscription(IDeviceDataSubscription subscription)
        {
            lock (_SubscriptionLock)
            {
                try
                {
                    if (this._SubscriptionCollection != null && this._SubscriptionCollection.Contains(subscription))
                    {
                        this._SubscriptionCollection.Remove(subscription);
                    }
                    subscription.Unsubscribe();
                }
                catch (Exception e)
                {
                    this._Logger.Exception("error while removing subscription",e);
                }
            }
        }

        public void RemoveSubscription(string subscriptionId)
        {
            IDeviceDataSubscription subscription = this.GetSubscription(subscriptionId);
            if (subscription != null)
            {
                this.RemoveSubscription(subscription);
            }
        }

        /// <summary>
        /// Pausing only unsubscribes. The subscription stays in the collection, so
        /// ResumeAllSubscription can subscribe it again.
        /// </summary>
        public void PauseSubscription(IDeviceDataSubscription subscription)
        {
            subscription.Unsubscribe();
        }

        public void PauseSubscription(string subscriptionId)
        {
            IDeviceDataSubscription subscription = this.GetSubscription(subscriptionId);
            if (subscription!=null)
            {
                subscription.Unsubscribe();
            }
        }

        public void RemoveAllSubscription()
        {
            lock (this._SubscriptionCollection)
            {
                // Iterates a snapshot from GetSubscriptions, so RemoveSubscription can remove
                // entries without changing the collection being enumerated.
                foreach (IDeviceDataSubscription subscription in this.GetSubscriptions())
                {
                    this.RemoveSubscription(subscription);
                }
            }
        }

        /// <summary>
        /// Unsubscribes every subscription but keeps them all registered for ResumeAllSubscription.
        /// </summary>
        public void PauseAllSubscription()
        {
            lock (this._SubscriptionLock)
            {
                foreach (IDeviceDataSubscription subscription in this._SubscriptionCollection)
                {
                    subscription.Unsubscribe();
                }
            }
        }

        public void ResumeAllSubscription()
        {
            lock (this._SubscriptionLock)
            {
                foreach (IDeviceDataSubscription subscription in this._SubscriptionCollection)
                {
                    subscription.Subscribe();
                }
            }
        }

        /// <summary>
        /// Copies the collection under _SubscriptionLock so callers can iterate the copy while
        /// other threads add or remove subscriptions.
        /// </summary>
        private DeviceDataSubscriptionCollection GetSubscriptions()
        {
            DeviceDataSubscriptionCollection devicesubscriptions = new DeviceDataSubscriptionCollection();
            lock (this._SubscriptionLock)
            {
                foreach (IDeviceDataSubscription subscription in this._SubscriptionCollection)
                {
                    devicesubscriptions.Add(subscription);
                }
            }
            return devicesubscriptions;
        }

        /// <summary>
        /// Walks a fresh snapshot of the subscriptions about every 5 ms until _Isstopped is set.
        /// </summary>
        private void SubscriptionThread()
        {
            while (!this._Isstopped)
            {
                try
                {
                    foreach (IDeviceDataSubscription subscription in this.GetSubscriptions())
                    {
                        // A subscription marked update-once is skipped after its first update.
                        if (subscription.isUpdateOnce && subscription.UpdatedOnce)
                        {
                            continue;
                        }
                        // Each subscription's exception is caught on its own, so one failure does
                        // not stop the rest of the pass.
                        try
                        {
                            // Only subscriptions that are active and whose interval has expired
                            // are run. _Isstopped is checked again so none starts after Stop.
                            if (subscription.IsActive && (subscription.IsExpired && !this._Isstopped))
                            {
                                subscription.Execute();
                            }
                        }
                        catch (Exception e)
                        {
                            this._Logger.Exception("Terminal Image Could not found", e);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this._Logger.Exception("Exception Captured in Subscription Thread",ex);
                }
                finally
                {
                    // Sleeping in finally keeps the 5 ms pause even after an exception, so a
                    // failing pass does not spin.
                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>
        /// Unknown names fall back to the "Generic" formatter; if that entry is absent the indexer
        /// throws KeyNotFoundException, and a null name throws from ContainsKey.
        /// </summary>
        public IValueFormatter GetFormatter(string name)
        {

            if (this._Formatters == null)
            {
                return null;
            }

            if (this._Formatters.ContainsKey(name))
            {
                return this._Formatters[name];
            }

            return this._Formatters["Generic"];
        }

        /// <summary>
        /// Null for unknown names or after Dispose; a null name throws ArgumentNullException from
        /// ContainsKey.
        /// </summary>
        public IValidator GetValidator(string name)
        {
            if (this._Validators != null)
            {
                if (this._Validators.ContainsKey(name))
                {
                    return this._Validators[name];
                }
            }
            return null;
        }

        public IVariable GetOrCreateVariable(string name)
        {
            lock (this._VariableLock)
            {
                if (this.HasVariable(name))
                {
                    return this.GetVariable(name);
                }

                // A new variable is initialized before it is added, so other callers never get an
                // uninitialized one from the collection.
                IVariable variable = new SOLRELIO.Data.Variable(name, this);
                variable.Initialize();
                this.AddVariable(variable);

                return variable;
            }
        }

        public void AddVariable(IVariable variable)
        {
            lock (this._VariableLock)
            {
                // A name that is already present keeps its existing variable, and nothing is
                // stored once ShutDown or Dispose has nulled the collection.
                if (!this.HasVariable(variable.Name) && this._VariableCollection != null)
                {
                    this._VariableCollection.Add(variable);
                }
            }
        }

        public IVariable GetVariable(string name)
        {
            // Takes no lock itself; GetOrCreateVariable calls it while holding _VariableLock.
            if (_VariableCollection!=null && _VariableCollection.Contains(name))
            {
                return _VariableCollection[name];
            }
            return null;
        }

        public bool HasVariable(string name)
        {
            if (_VariableCollection!=null && _VariableCollection.Contains(name))
            {
                return true;
            }
            return false;
        }

        public virtual bool PrepareToClose()
        {
            // Always true in this class; virtual so a subclass can return false.
            return true;
        }

        public virtual void Close()
        {
           
        }

        public virtual void Print()
        {
        }

        public virtual bool LaunchUseCase(string useCaseName, PopupType popupType)
        {
            // Always true in this class; virtual so a subclass can report the launch result.
            return true;
        }

        public virtual void LaunchUseCase(MenuItemDefinition menuDefinition)
        {
            // implement in derived class context
        }
        
        public List<IOBuffer> GetChannelTrafficData(int position,int count)
        {
            // Null when there is no data source; otherwise returns the data source's traffic
            // buffers for the given position and count.
            if (this._DataSource != null)
            {
                return this._DataSource.GetChannelTrafficData(position, count);
            }
            return null;
        }
        
        public List<IOBuffer> GetChannelTrafficData(long startTicks,long endTicks)
        {
            if (this._DataSource != null)
            {
                return this._DataSource.GetChannelTrafficData(startTicks, endTicks);
            }
            return null;
        }

        public INetworkService ConnectionService { get; set; }

        public DeviceWidgetCollection WidgetCollection { get; private set; }

        public IWidgetController GetWidget(string name)
        {
            IWidgetController result=null;
            // Null for an unknown name.
            if(this.WidgetCollection.Contains(name))
            {
                result = WidgetCollection[name];
            }
            return result;
        }

        public void AddWidget(IWidgetController widget)
        {
            if (widget != null)
            {
                if (this.WidgetCollection != null)
                {
                    // Widgets are keyed by Name, so a second widget with an existing name is
                    // ignored rather than replacing the first.
                    if (!this.WidgetCollection.Contains(widget.Name))
                    {
                        this.WidgetCollection.Add(widget);
                    }
                }
            }
        }

        public void RemoveWidget(IWidgetController widget)
        {
            if (widget != null && widget.Name != null && this.WidgetCollection.Contains(widget.Name))
            {
                this.WidgetCollection.Remove(widget.Name);
            }
        }

        public void RemoveWidget(string widgetName)
        {
            if (!string.IsNullOrEmpty(widgetName) && this.WidgetCollection.Contains(widgetName))
            {
                IWidgetController widget = this.GetWidget(widgetName);
                this.WidgetCollection.Remove(widgetName);
            }
        }
        
        public virtual bool IsConditionValid(string name)
        {
            // Returns false and logs an error when no ConditionManager is set.
            if (ConditionManager == null)
            {
                _Logger.Error("ConditionManager is NULL and IsConditionValid called for Name : " + name);
                return false;
            }

            return ConditionManager.IsConditionValid(name);
        }

        /// <summary>
        /// Gets/Sets the user level
        /// </summary>
        public virtual int UserLevel { get; set; }

        /// <summary>
        /// Checks to see if the current use is an observer. Return false in client and true in server
        /// </summary>
        /// <returns></returns>
        public virtual bool IsObserver()
        {
            return false;
        }


        public override bool ExpireCache()
        {
            // Returns false without a data source. Otherwise it expires feature and formatter data
            // through Expire, then the data source cache.
            if (this.DataSource == null)
            {
                this._Logger.Error("ServerDevice::ExpireAllCachedParameters:Failed to expire the cache data, datasource is null");
                return false;
            }

            //when the host ( card ) is server and client ( PC ) at the same time, ONLY expire features, but not the DataSource,
            //so the Features/Widgets will be create a new Thread to fetch the new data value from Device(card),and it can not block the widget process at the same time   
            if (_DataSource.IsSameHost)
            {
                _DataSource.IsSameHost = false;   //reset for future, and use the phasic status meaning "same host"
                return true;       
            }
            // Reached only when IsSameHost was false, so the one-shot skip above affects just one
            // call.
            this.Expire();
            return this._DataSource.ExpireCache();
        }

        /// <summary>
        /// Unlike ExpireCache, this does not call Expire, so the feature and formatter managers
        /// keep their data and only the listed data-source parameters expire.
        /// </summary>
        public override bool ExpireCacheParameters(List<string> parameters)
        {
            if (this._DataSource == null)
            {
                this._Logger.Error("ServerDevice::ExpireCachedParameters:Failed to expire the cache data, datasource is null");
                return false;
            }

            //when the host ( card ) is server and client ( PC ) at the same time, ONLY expire features, but not the DataSource,
            //so the Features/Widgets will be create a new Thread to fetch the new data value from Device(card), and it can not block the widget process at the same time   
            if (this._DataSource.IsSameHost)
            {
                this._DataSource.IsSameHost = false; //reset for future, and use the phasic status meaning "same host"
                return true;    
            }
            return this._DataSource.ExpireCacheParameters(parameters);
        }

        public void RefreshFeatures(List<string> features)
        {
            // A null list is only logged at debug level, and a missing feature manager is logged
            // as an error; neither case throws.
            if (features == null)
            {
                this._Logger.Debug("ClientDevice::RefreshFeatures:Unable to refresh the features, features argument is null");
                return;
            }

            if (this._FeatureManager == null)
            {
                this._Logger.Error("ClientDevice::RefreshFeatures:Failed to refresh the features, _FeatureManager is null");
                return;
            }

            this._FeatureManager.ReadFeatures(features);
        }

        public void RefreshFormatters(List<string> formatters)
        {
            // Same rules as RefreshFeatures: a null list is logged at debug level and a missing
            // formatter manager is logged as an error.
            if (formatters == null)
            {
                this._Logger.Debug("ClientDevice::RefreshFormatters:Unable to refresh the formatters, formatters argument is null");
                return;
            }

            if (this._FormatterManager == null)
            {
                this._Logger.Error("ClientDevice::RefreshFormatters:Failed to refresh the formatters, FormatterManager is null");
                return;
            }

            this._FormatterManager.ReadFormatters(formatters);
        }

        public void RefreshWidgets()
        {
	        if (this.WidgetCollection == null)
	        {
	            this._Logger.Debug("ClientFDADevice::RefreshWidgets:Failed to refresh widgets, _WidgetCollection is null");
	            return;
	        }

            // ToList takes a snapshot so the widget collection can change during the refresh, and
            // only active widgets refresh.
            this.WidgetCollection.ToList().ForEach(Widget =>
	        {
	            if (Widget != null)
	            {
	                if (Widget.IsActive)
	                {
	                    Widget.RefreshControls();
	                }
	            }
	        });
        }

        public void RefreshFormattedValue()
        {
	        if (this.WidgetCollection == null)
	        {
	            this._Logger.Debug("ClientFDADevice::RefreshFormattedValue:Failed to refresh widgets, _WidgetCollection is null");
	            return;
	        }

            // Uses the same snapshot and active-only rule as RefreshWidgets, but refreshes
            // formatted values instead of controls.
            this.WidgetCollection.ToList().ForEach(Widget =>
	        {
	            if (Widget != null)
	            {
	                if (Widget.IsActive)
	                {
	                    Widget.RefreshFormattedValue();
	                }
	            }
	        });
        }

        public void Expire()
        {
            // Each manager is optional, and a null one is skipped.
            if (this._FeatureManager!=null)
            {
                this._FeatureManager.Expire();
            }

            if (this._FormatterManager!=null)
            {
                this._FormatterManager.Expire();
            }
        }

        public string GetFormattedText(string formatterType, object value, string formatString)
        {
            // Returns an empty string when the type is empty, the value is null or no formatter
            // manager exists.
            if (string.IsNullOrEmpty(formatterType) || value == null)
            {
                this._Logger.Debug("DeviceBase :: GetFormatterText : Error getting the formatted text, argument is null returning empty string" );
                return string.Empty;
            }

            if (this._FormatterManager == null)
            {
                this._Logger.Debug("DeviceBase :: GetFormatterText : Error getting the formatted text, Formatter Manager pointer is null");
                return string.Empty;
            }

            return this._FormatterManager.GetFormattedText(formatterType, value, formatString);
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Set first so the worker and subscription loops stop on their next check.
                this._Isstopped = true;

                if (this._SubscriptionCollection != null)
                {
                    this._SubscriptionCollection.Dispose();
                    this._SubscriptionCollection = null;
                }
                if (WidgetCollection != null)
                {
                    this.WidgetCollection.Dispose();
                    this.WidgetCollection = null;
                }

                if (this._VariableChangeNotifyWorker != null)
                {
                    // CancelAsync alone does not end DoWork, which watches _Isstopped. The
                    // handlers are detached so no further progress reaches this device.
                    this._VariableChangeNotifyWorker.CancelAsync();
                    this._VariableChangeNotifyWorker.DoWork -= this._VariableChangeNotifyWorker_DoWork;
                    this._VariableChangeNotifyWorker.ProgressChanged -= this._VariableChangeNotifyWorker_ProgressChanged;
                    this._VariableChangeNotifyWorker.Dispose();
                    this._VariableChangeNotifyWorker = null;
                }

                if (this._Deviceconfiguration != null)
                {
                    this._Deviceconfiguration.Dispose();
                    this._Deviceconfiguration = null;
                }
                
                if (this.ConditionManager != null)
                {
                    this.ConditionManager.Dispose();
                    this.ConditionManager = null;
                }
	       
                if (this._Formatters != null)
                {
                    var formatters = this._Formatters.GetEnumerator() as System.Collections.IEnumerator;
                    if (formatters != null)
                    {
                        while (formatters.MoveNext())
                        {
                            var formatter = formatters.Current as IValueFormatter;
                            if (formatter != null)
                            {
                                formatter.Dispose();
                                formatter = null;
                            }
                        }
                    }

                    this._Formatters.Clear();
                    this._Formatters = null;
                }
	            
                if (this._Validators != null)
                {
                    this._Validators.Clear();
                    this._Validators = null;
                }

                if (this._VariableCollection != null)
                {
                    this._VariableCollection.Dispose();
                    this._VariableCollection = null;
                }
                
                if (this._PublishChangeNotificationQueue != null)
                {
                    // Queued variables whose change was never published are disposed together with
                    // the queue.
                    var variables = this._PublishChangeNotificationQueue.GetEnumerator() as System.Collections.IEnumerator;
                    if (variables != null)
                    {
                        while (variables.MoveNext())
                        {
                            var variable = variables.Current as IVariable;
                            if (variable != null)
                            {
                                variable.Dispose();
                                variable = null;
                            }
                        }
                    }

                    this._PublishChangeNotificationQueue.Clear();
                    this._PublishChangeNotificationQueue = null;
                }

                if (this._FeatureManager != null)
                {
                    this._FeatureManager.Dispose();
                    this._FeatureManager = null;
                }

                // Controls indexed for EnableIf, VisibleIf and IncludeIf are disposed and the
                // dictionaries dropped; RemoveControl returns early after this.
                this.DisposeControlsInMultiDictionary(_EnableIfdictionary);
                this._EnableIfdictionary = null;

                this.DisposeControlsInMultiDictionary(_VisibleIfdictionary);
                this._VisibleIfdictionary = null;

                this.DisposeControlsInMultiDictionary(_IncludeIfdictionary);
                this._IncludeIfdictionary = null;

            }

            // Runs whether or not disposable is true, just before the base class disposes.
            this.ControlFactory = null;
            
            base.Dispose(disposable);
        }

        private void DisposeControlsInMultiDictionary(MultiDictionary<string, IControl> controlDictionary)
        {
            // Disposes every control under every key and then clears the dictionary; a null
            // dictionary is ignored.
            if (null == controlDictionary)
                return;
            IEnumerator<KeyValuePair<string, ICollection<IControl>>> kvItr = controlDictionary.GetEnumerator();
            while (kvItr.MoveNext())
            {
                ICollection<IControl> controlCollection = kvItr.Current.Value;
                IEnumerator<IControl> ccItr = controlCollection.GetEnumerator();
                while (ccItr.MoveNext())
                {
                    IControl control = ccItr.Current;
                    if (control != null)
                    {
                        control.Dispose();
                        control = null;
                    }
                }
            }
            controlDictionary.Clear();
        }
        public string GetLabelForItem(string itemName)
        {
            // Falls back to the item name when no variable definition exists; otherwise the
            // definition's Label is looked up in ResourceProvider.
            string itemLabel = itemName;
            SOLRELIO.Common.VariableDefinition varDef = this.GetVariableDefinition(itemName);
            if (varDef != null)
            {
                itemLabel = this.ResourceProvider.GetString(varDef.Label);
            }

            return itemLabel;
        }
        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // The explicit interface implementation forwards to the public Dispose inherited from
            // the base class.
            this.Dispose();
        }

        #endregion
    }
}
