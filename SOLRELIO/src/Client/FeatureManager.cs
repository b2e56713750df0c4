namespace SOLRELIO.Client
{
    using System;
    using System.Collections.Generic;
	using System.Linq;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Feature;
    using SOLRELIO.Network;
    using SOLRELIO.Util;
    using InversionOfControl;
	
    /// <summary>
    /// this is the Feature Manager class
    /// </summary>
    public class FeatureManager : IFeatureManager, IDisposable
    {
        /// <summary>
        /// _Device is the pointer to Device object
        /// this will point to the device which has opened FDA Application.
        /// </summary>
        private IDevice _Device;

        /// <summary>
        /// _FeatureSection is the pointer to section with element in xml
        /// this will be the section with features defination.
        /// </summary>
        private SOLRELIO.Configuration.Section _FeatureSection;

        /// <summary>
        /// _FeatureDictionary is the dictionary of features in pump
        /// this will have the list of featurenames and corresponding Feature.IFeature interface instance.
        /// </summary>
        public Dictionary<string, IFeature> _FeatureDictionary;

        /// <summary>
        /// _Log is the logger interface
        /// This will be used to create a single log file for multiple classes.
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// _RefreshFeatureList is the list of feature to refresh
        /// </summary>
        private List<string> _RefreshFeatureList;

        /// <summary>
        /// Initializes a new instance of the FeatureManager class.
        /// </summary>
        /// <param name="Device">Device is the interface device</param>
        /// <param name="logger">Logger is the logger instance</param>
        public FeatureManager(IDevice Device, ILogger logger)
        {
            _Log = logger;
            _Device = Device;
            _FeatureDictionary = new Dictionary<string, IFeature>();
            _RefreshFeatureList = new List<string>();
            if (_Device != null && _Device.FDADeviceConfiguration != null)
            {
                // Without a device configuration the section stays null and InitializeFeatures
                // only logs an error.
                _FeatureSection = _Device.FDADeviceConfiguration.GetSection("featureSection");
            }
            else
            {
                // The logger must not be null, or this error path throws.
                _Log.Error("FeatureManager::FeatureManager: _Device or _Device.FDADeviceConfiguration Pointers is NULL");
            }
        }

        /// <summary>
        /// Refresh item
        /// </summary>
        /// <param name="name">item name</param>
        /// <param name="value">item value</param>
        public void RefreshItem(string name, object value)
        {
            // A null value is dropped, so a variable cannot be cleared through this call.
            if (name == null || value == null)
            {
                return;
            }

            var variable = _Device.GetOrCreateVariable(name);  
            if (variable != null)
            {
                _Log.Debug("Feature Manager :: ChangeCounter : Feature Item to Refresh : " + name);
                // The new value is stored before the change event fires, so listeners on it read
                // the new value.
                variable.UpdateValue(value);
                variable.FireValueChanged();
            }
        }

        /// <summary>
        /// Reads the features with the specified feature name
        /// </summary>
        /// <param name="featureName">Name of the feature to read</param>
        public void ReadFeature(string featureName)
        {
            if (string.IsNullOrEmpty(featureName))
            {
                return;
            }

            var feature = GetFeature(featureName);
            if (feature == null)
            {
                _Log.Error(string.Format("FeatureManager: ReadFeature: Feature object is null for {0} ", featureName));
                return;
            }

            // The list stays free of duplicates so IsFeatureRefreshed checks each name once.
            if (!_RefreshFeatureList.Contains(featureName))
            {
                _RefreshFeatureList.Add(featureName);
            }

            // An already initialized feature is not read again; ExpireAllFeatures clears the flag
            // to force a new read.
            if (!feature.IsInitialized)
            {
                feature.InitializeFeature();
            }
        }

        /// <summary>
        /// Initialize all features.
        /// </summary>
        public void InitializeFeatures()
        {
            if (_FeatureSection != null)
            {
                foreach (FeatureDefinition featureName in _FeatureSection.Children)
                {
                    if (featureName != null)
                    {
                        // Version 0 features always load; a versioned feature loads only when the
                        // device software version is above 17, so a version-1 feature on software
                        // 17 is skipped.
                        if ((featureName.Version == 0) || (featureName.Version > 0 && _Device.SoftwareVersion > 17))
                        {
                            CreateFeature(featureName.Name);
                        }
                    }
                }
            }
            else
            {
                _Log.Error("FeatureManager::InitializeFeatures: Unable to Initialize the Features, _FeatureSection Pointer is NULL");
            }
        }

        /// <summary>
        /// Determines if the specified name feature is enabled.
        /// </summary>
        /// <param name="name">Name of the feature</param>
        /// <returns>Returns true, if successful, otherwise false.</returns>
        public bool IsFeatureEnabled(string name)
        {
            bool ret = false;
            if (string.IsNullOrEmpty(name))
            {
                return ret;
            }

            var feature = GetFeature(name);
            // The feature name is passed on because one singleton instance may be stored under
            // several names.
            ret = feature == null ? false : feature.IsFeatureEnabled(name);
            return ret;
        }

        /// <summary>
        /// Determines if the specified expression string is matches feature set.
        /// </summary>
        /// <param name="expressionString">expression string. This expression is a parsable and evaluate-able expression</param>
        /// <returns>Returns true, if successful, otherwise false.</returns>
        public bool IsFeatureSetMatch(string expressionString)
        {
            if (expressionString == null)
            {
                return false;
            }

            // The expression is resolved against this manager, so names in it are checked through
            // IsFeatureEnabled.
            FeatureExpression featureExpression = new FeatureExpression(this);
            return featureExpression.Evaluate(expressionString);
        }

        /// <summary>
        /// Gets the feature with the specified featureName
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <returns>Return the IFeature pointer</returns>
        private IFeature GetFeature(string featureName)
        {
            IFeature feature = null;
            // Returns null for an unknown name and after Dispose, when the dictionary is null.
            if (_FeatureDictionary != null && _FeatureDictionary.ContainsKey(featureName))
            {
                feature = _FeatureDictionary[featureName];
            }

            return feature;
        }

        /// <summary>
        /// Creates the feature with the specified name.
        /// </summary>
        /// <param name="name">name of the feature</param>
        private void CreateFeature(string name)
        {
            // An already created feature is reinitialized rather than built again, so calling
            // InitializeFeatures a second time refreshes every feature.
            IFeature feature = GetFeature(name);
            if (feature != null)
            {
                feature.InitializeFeature();
                return;
            }

            if (_FeatureSection == null)
            {
                return;
            }

            if (!_FeatureSection.ContainsElement(name))
            {
                return;
            }

            var featureItem = _FeatureSection.GetElement(name);
            var featureDefinition = featureItem as FeatureDefinition;
            if (featureDefinition == null)
            {
                _Log.Error("FeatureManager::CreateFeature: featureDefinition Pointer is NULL, Returning NULL");
                return;
            }

            // The definition's Type text is resolved through the device's type loader; an unknown
            // type is logged and no feature is made.
            var featureType = _Device.TypeLoader.LoadType(featureDefinition.Type);
            if (featureType == null)
            {
                _Log.Error(string.Format("FeatureManager::CreateFeature: Failed to Load featureType resource {0}", featureDefinition.Type));
                return;
            }

            // For a singleton definition, the first feature already created from the same loaded
            // type is reused under this name instead of being built again.
            if (featureDefinition.InstanceType == "Singleton")
            {
                foreach (IFeature existingFeature in _FeatureDictionary.Values)
                {
                    if (featureType == existingFeature.GetType())
                    {
                        feature = existingFeature;
                        break;
                    }
                }
            }

            // A reused singleton gets no second FeatureChanged subscription and no
            // InitializeFeature call, so its handler fires once and it is not reset.
            if (feature != null)
            {
                _FeatureDictionary[name] = feature;
                return;
            }

            // Each new feature gets its own container holding the logger, the definition's Name
            // and Value (empty string when null), the device and its configuration, so the feature
            // type's constructor can ask for any of these.
            CompactContainer container = new CompactContainer();
            container.AddComponentInstance(typeof(ILogger).ToString(), typeof(ILogger), _Log);
            container.AddComponentInstance(typeof(NLog.Logger).ToString(), typeof(NLog.Logger), NLog.LogManager.GetLogger(featureType.FullName));
            container.AddComponentInstance("Name", typeof(string), featureDefinition.Name == null ? string.Empty : featureDefinition.Name);
            container.AddComponentInstance("Value", typeof(string), featureDefinition.Value == null ? string.Empty : featureDefinition.Value);
            container.AddComponentInstance(_Device.ToString(), typeof(IDevice), _Device);
            container.AddComponentInstance(_Device.FDADeviceConfiguration.GetType().ToString(), typeof(FDADeviceConfiguration), _Device.FDADeviceConfiguration);
            container.AddComponent(typeof(IFeature).ToString(), typeof(IFeature), featureType);
            feature = container.Resolve<IFeature>();

            // The null check guards only the subscription; a null result is still added below and
            // then throws on InitializeFeature.
            if (feature != null)
            {
                feature.FeatureChanged += OnFeatureChanged;
            }

            // Add throws on a duplicate name, but the GetFeature check at the top makes this name
            // new here.
            _FeatureDictionary.Add(name, feature);
            feature.InitializeFeature();
        }

        /// <summary>
        /// Called when [feature changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="FeatureChangedEventArgs"/> instance containing the event data.</param>
        private void OnFeatureChanged(object sender, FeatureChangedEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            // A change without a name does not refresh the display.
            if (string.IsNullOrEmpty(args.Name))
            {
                return;
            }
            _Device.RefreshControl();
        }

        /// <summary>
        /// Clears features
        /// </summary>
        public void Clear()
        {
            if (_FeatureDictionary != null)
            {
                // Entries are dropped without unsubscribing or disposing them, so features cleared
                // here are not disposed later by Dispose.
                _FeatureDictionary.Clear();
            }
        }

        /// <summary>
        /// Expires all features. Sets the expiration for all features.
        /// </summary>
        public void ExpireAllFeatures()
        {
            if (_FeatureDictionary != null)
            {
                foreach (var item in _FeatureDictionary.Values)
                {
                    if (item != null)
                    {
                        // Features stay in the dictionary; only their initialized flag is reset,
                        // and the refresh list is emptied so ReadFeature adds names again.
                        item.IsInitialized = false;
                    }
                }
            }

            if (_RefreshFeatureList != null)
            {
                _RefreshFeatureList.Clear();
            }
        }

        /// <summary>
        /// Tests if all features are Initialized value is true, otherwise value is false.
        /// </summary>
        /// <returns>Return true,if all features are initializes, otherwise false</returns>
        public bool IsAllFeaturesInitialized()
        {
            bool ret = true;

            if (_FeatureDictionary != null && _FeatureDictionary.Values != null)
            {
                // Only features already in the dictionary count; an empty dictionary yields true,
                // and a null entry would throw here.
                ret = _FeatureDictionary.Values.Where(F => !F.IsInitialized).FirstOrDefault() == null ? true : false; 
            }
            return ret;
        }

        /// <summary>
        /// Tests if Feature is Refreshed.
        /// </summary>
        /// <returns>Return true, if the feature is refreshed, otherwise false</returns>
        public bool IsFeatureRefreshed()
        {
            bool ret = true;

            if (_RefreshFeatureList != null)
            {
                foreach (var item in _RefreshFeatureList)
                {
                    var feature = GetFeature(item);
                    if (feature != null)
                    {
                        // Every listed feature must be initialized; features missing from the
                        // dictionary leave the result unchanged, and an empty list yields true.
                        ret = ret && feature.IsInitialized;
                    }
                }
            }
            return ret;
        }

#region CLEANUP

        /// <summary>
        /// dispose this object for doing the cleanup when done
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Actual cleanup happend here, To be use in case 'using' keyword can not be use to clean up
        /// </summary>
        /// <param name="disposable">if this is as part of dispose, then clean up managed resources also, 
        /// otherwise just clean unmanaged one.</param>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_FeatureSection != null)
                {
                    _FeatureSection.Dispose();
                    _FeatureSection = null;
                }

                if (_FeatureDictionary != null)
                {
                    //remove handler for event 'FeatureChanged'
                    //call dispose for each item in the dictionary
                    foreach (var item in _FeatureDictionary)
                    {
                        var feature = item.Value;
                        if (feature != null)
                        {
                            // The handler is removed before disposing so a disposed feature cannot
                            // refresh the device; a singleton stored under several names is
                            // unsubscribed and disposed once per name.
                            feature.FeatureChanged -= OnFeatureChanged;
                            feature.Dispose();
                            feature = null;
                        }
                    }
                    _FeatureDictionary.Clear();
                    // After this, GetFeature returns null and the methods that check for a null
                    // dictionary do nothing.
                    _FeatureDictionary = null;
                }

                if (_RefreshFeatureList != null)
                {
                    _RefreshFeatureList.Clear();
                    _RefreshFeatureList = null;
                }

                if (_Device != null)
                {
                    _Device = null;
                }
            }
        }
#endregion
    }
}
