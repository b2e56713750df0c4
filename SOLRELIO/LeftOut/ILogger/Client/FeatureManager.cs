/*
 * Builds and tracks feature objects for a device from the "featureSection" of the device
 * configuration, creating each one by loading its type through the device's type loader and
 * calling a constructor that takes name, value, device and logger. Initialize must run first: it
 * caches the section and creates the features, and the other creation and read paths rely on that
 * cached section and dictionary. ReadAll and ReadFeatures ask uninitialized features to read. Each
 * feature's OnFeatureRead event leads back to OnFeatureInitialized, which raises
 * AllFeaturesReadComplete once no feature is left uninitialized. Expire clears the initialized
 * flags so the next read cycle starts over, and Dispose unsubscribes and disposes every feature.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.Client {

    public class FeatureManager : IFeatureManager, IDisposable {

        /// <summary>
        /// The accessors forward to the private delegate field, which OnFeatureInitialized and
        /// ReadAll invoke directly.
        /// </summary>
        public event AllFeaturesReadCompleteDelegate AllFeaturesReadComplete {
            add { _AllFeaturesReadComplete += value; }
            remove { _AllFeaturesReadComplete -= value; }
        }

        /// <summary>
        /// Constructor taking the Device directly
        /// </summary>
        /// <param name="Device">Device whose features are managed</param>
        /// <param name="logger">Logger</param>
        public FeatureManager(SOLRELIO.Network.IDevice Device, SOLRELIO.Util.ILogger logger) {
            _Log = logger; 
            // The dictionary starts empty, and no features exist until Initialize or
            // InitializeFeatures runs.
            _FeatureDictionary = new System.Collections.Generic.Dictionary<string, SOLRELIO.Feature.IFeature>();

            _Device = Device;
        }

        /// <summary>
        /// Constructor resolving the Device from the Container
        /// </summary>
        /// <param name="container">Container used to resolve the Device</param>
        /// <param name="logger">Logger</param>
        public FeatureManager(SOLRELIO.UI.IDPIContainer container, SOLRELIO.Util.ILogger logger) {
            _Log = logger;
            // If the container yields a null device, construction still succeeds, but Initialize
            // later logs an error and returns false.
            _Device = container.Resolve<SOLRELIO.Network.IDevice>();
            _FeatureDictionary = new System.Collections.Generic.Dictionary<string, SOLRELIO.Feature.IFeature>();
        }

        /// <summary>
        /// Initialize Feature Manager and Load Features from Features Section and Create
        /// Feature Objects
        /// </summary>
        /// <returns>True if the Feature Section was found, else false</returns>
        public bool Initialize() {
            bool result = false;

            // Get Feature Configuration
            if (_Device == null || _Device.FDADeviceConfiguration == null) {
                _Log.Error("FeatureManager::Initialize: _Device or _Device.FDADeviceConfiguration Pointers is NULL");
                return result;
            }

            // The section is cached because CreateFeature and InitializeFeatures both read it
            // later.
            _FeatureSection = _Device.FDADeviceConfiguration.GetSection("featureSection");
            // A missing or empty section is logged only at debug level and makes Initialize return
            // false.
            if (_FeatureSection == null || _FeatureSection.Children == null || _FeatureSection.Children.Count <= 0) {
                _Log.Debug("FeatureManager::Initialize: Unable to Initialize the Features, FeatureSection is not defined in FDA Configuration .");
                return result;
            }

            // The result is true once the section has children, even if some features then fail to
            // create, because CreateFeature only logs its failures.
            result = true;

            // Create Feature objects using details in featureSection: <feature>
            foreach (SOLRELIO.Common.FeatureDefinition feature in _FeatureSection.Children) {
                if (feature != null) {
                    // Calling Initialize again creates no duplicates, because CreateFeature
                    // returns early for names already in the dictionary.
                    CreateFeature(feature.Name);
                }
            }
            return result;
        }

        public void RefreshItem(string name, object value) {

        }

        /// <summary>
        /// Repeats the creation loop over the cached section, which in effect creates only the
        /// names not yet in the dictionary.
        /// </summary>
        public void InitializeFeatures() {
            // Initialize Features
            if (_FeatureSection != null) {
                foreach (SOLRELIO.Common.FeatureDefinition feature in _FeatureSection.Children) {
                    if (feature != null) {
                        CreateFeature(feature.Name);
                    }
                }
            }
            else {
                _Log.Error("FeatureManager::InitializeFeatures: Unable to Initialize the Features, _FeatureSection Pointer is NULL");
            }
        }

        /// <summary>
        /// Check whether the Feature "name" is enabled on the Device.
        /// </summary>
        /// <param name="name">Feature Name</param>
        /// <returns>True if the Feature is Enabled, else false</returns>
        public bool IsFeatureEnabled(string name) {
            bool result = false;
            // A null or empty name returns false without a dictionary lookup.
            if (string.IsNullOrEmpty(name)) { return result; }

            SOLRELIO.Feature.IFeature feature = GetFeature(name);
            // The name is passed on because one singleton instance can serve several names.
            result = ((feature != null) && (feature.IsFeatureEnabled(name))) ? true : false;

            return result;
        }

        /// <summary>
        /// Checks whether the Device has the corresponding features and 
        /// the configuration "ExpressionString" can be satisfy
        /// </summary>
        /// <param name="expressionString">Expression Configuration to Check</param>
        /// <returns>True if the ExpressionString can be serviced the features on the device. Else false</returns>
        public bool IsFeatureSetMatch(string expressionString) {
            if (expressionString == null) { return false; }

            // A new evaluator is built on each call with this manager passed in. A null expression
            // returns false before any evaluator is built.
            SOLRELIO.Feature.FeatureExpression featureExpression = new SOLRELIO.Feature.FeatureExpression(this);
            return featureExpression.Evaluate(expressionString);
        }

        private SOLRELIO.Feature.IFeature GetFeature(string featureName) {
            SOLRELIO.Feature.IFeature feature = null;

            // ContainsKey avoids a KeyNotFoundException for unknown names, which yield null.
            if ((_FeatureDictionary != null) && (_FeatureDictionary.ContainsKey(featureName))) {
                feature = _FeatureDictionary[featureName];
            }

            return feature;
        }


        #region Private Functions

        /// <summary>
        /// Creation steps: skip existing names, confirm the name is in the section, load the type,
        /// reuse a singleton if one exists, construct the feature, subscribe to it, then register
        /// it.
        /// </summary>
        private void CreateFeature(string name) {
            // First Check if feature already Created
            SOLRELIO.Feature.IFeature feature = GetFeature(name);
            if (feature != null) {
                return;
            }

            // Check Whether the Feature "name" is defined in the feature section
            if (_FeatureSection == null || !_FeatureSection.ContainsElement(name)) {
                return;
            }

            SOLRELIO.Common.FeatureDefinition featureDefinition = _FeatureSection.GetElement(name) as SOLRELIO.Common.FeatureDefinition;
            if (featureDefinition == null) {
                _Log.Error("FeatureManager::CreateFeature: featureDefinition Pointer is NULL, Returning NULL");
                return;
            }

            // The Type string of the definition is resolved by the device's TypeLoader, and a null
            // result stops creation with an error log.
            System.Type featureType = _Device.TypeLoader.LoadType(featureDefinition.Type);
            if ((object)featureType == null) {
                _Log.Error(string.Format("FeatureManager::CreateFeature: Failed to Load featureType resource {0}", featureDefinition.Type));
                return;
            }

            // Based on the Feature Instance Type perform a Smart Instantiate
            if (featureDefinition.InstanceType == "Singleton") {
                // Check Whether the Feature is Available in the dictionary
                feature = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(_FeatureDictionary.Values, F => F.GetType().Equals(featureType)));
                if (feature != null) {
                    _FeatureDictionary[name] = feature;
                    return;
                }
            }


            // A null Value becomes an empty string, so the constructor always receives a non-null
            // value.
            string value = featureDefinition.Value == null ? string.Empty : featureDefinition.Value;
            try {
                // The type needs a constructor taking (string, string, device, logger) in that
                // order. Otherwise Activator throws, the exception is logged, and nothing is
                // registered. A created object that is not an IFeature becomes null through "as".
                feature = Activator.CreateInstance(featureType, new object[] { name, value, _Device, _Log }) as SOLRELIO.Feature.IFeature;
            }
            catch (Exception ex) {
                _Log.Exception(string.Format("Failed to Create feature instance for the featureItem {0}", name), ex);
                return;   
            }
            
            if (feature == null) {
                _Log.Error(string.Format("FeatureManager::CreateFeature: Failed to create feature for {0}" , featureDefinition.Name));
                return;
            }

            //  Register for the Feature read Event. 
            feature.OnFeatureRead += OnFeatureInitialized;           
            
            // Add the feature to the dictionary, if it is not already added
            if (!_FeatureDictionary.ContainsKey(name)) {
                _FeatureDictionary.Add(name, feature);
            }
        }


        /// <summary>
        /// This handler runs after each feature read. Example: with three features, the first two
        /// reads find uninitialized features left, and the third read raises the completion event.
        /// Widgets are refreshed after every read either way.
        /// </summary>
        private void OnFeatureInitialized(object sender, SOLRELIO.Feature.FeatureChangedEventArgs args) {
            if (_Device == null) {
                _Log.Error("FeatureManager::OnFeatureInitialized:Device is null, Failed to proceed");
                return;
            }

            // Check whether all the features are Initialized, If set then raise the AllFeaturesReadComplete event
            if (IsAllFeaturesInitialized() == true) {
                if (_AllFeaturesReadComplete != null) {
                    _AllFeaturesReadComplete();
                }
            }

            if (_Device != null) {
                _Device.RefreshWidgets();
            }
        }


        #endregion

        /// <summary>
        /// The method returns true for a null or empty dictionary and false as soon as any feature
        /// still has IsInitialized false.
        /// </summary>
        public bool IsAllFeaturesInitialized() {
            bool result = true;

            if (_FeatureDictionary != null && _FeatureDictionary.Values != null) {
                result = (System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(_FeatureDictionary.Values, (SOLRELIO.Feature.IFeature F) => F.IsInitialized == false)) != null ? false : true);
            }
            return result;

        }

        /// <summary>
        /// Null or empty names and unknown names are skipped. A singleton mapped under two names is
        /// added once, so it is read once.
        /// </summary>
        public void ReadFeatures(List<string> features) {
            if (features == null) {
                _Log.Error("FeatureManager::ReadFeatures:Argument is null, failed to read the features");
                return;
            }

            List<SOLRELIO.Feature.IFeature> featureList = new System.Collections.Generic.List<SOLRELIO.Feature.IFeature>();
            foreach (string name in features) {
                if (!string.IsNullOrEmpty(name)) {
                    SOLRELIO.Feature.IFeature tempFeature = GetFeature(name);
                    if (tempFeature != null && !featureList.Contains(tempFeature)) {
                        featureList.Add(tempFeature);
                    }
                }
            }

            if (featureList.Count > 0) {
                // Read calls Read only on features that are not yet initialized.
                Read(featureList);
            }
        }

        public void ReadAll() {
            if (_FeatureDictionary == null) {
                _Log.Error("FeatureManager:ReadAll:Failed to read all features, FeatureDictionary is null");
                return;
            }

            List<SOLRELIO.Feature.IFeature> featureList = new System.Collections.Generic.List<SOLRELIO.Feature.IFeature>();
            // Get the Values in the dictionary and Initialize the Feature
            foreach (SOLRELIO.Feature.IFeature tempFeature in _FeatureDictionary.Values) {
                // The Contains check removes duplicate instances shared by several singleton keys.
                if (tempFeature != null && !featureList.Contains(tempFeature)) {
                    featureList.Add(tempFeature);
                }
            }

            if (featureList.Count > 0) {
                Read(featureList);
            }


            // The completion event is also raised here when there are no features or all were
            // already initialized, so callers get it even when nothing needed reading.
            if (_FeatureDictionary.Count == 0 || IsAllFeaturesInitialized()) {
            if (_AllFeaturesReadComplete != null) {
                _AllFeaturesReadComplete();
            }
        }
        }

        /// <summary>
        /// Already initialized features are skipped, so repeated reads only touch features still
        /// pending.
        /// </summary>
        private void Read(List<SOLRELIO.Feature.IFeature> featureList) {
            if (featureList == null) {
                _Log.Error("FeatureManager::Read:Unable to read the features, featureList is emptu");
                return;
            }

            foreach (SOLRELIO.Feature.IFeature feature in featureList) {
                if (feature != null && !feature.IsInitialized) {
                    feature.Read();
                }
            }
        }

        /// <summary>
        /// Clearing every IsInitialized flag lets the next ReadAll or ReadFeatures read all
        /// features again and raise the completion event again.
        /// </summary>
        public void Expire() {
            if (_FeatureDictionary != null) {
                foreach (SOLRELIO.Feature.IFeature feature in _FeatureDictionary.Values) {
                    if (feature != null) {
                        feature.IsInitialized = false;
                    }
                }
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The section is released, each feature is unsubscribed and disposed, and the fields are
        /// set to null. Afterwards Initialize returns false, ReadAll logs an error, and
        /// IsAllFeaturesInitialized returns true.
        /// </summary>
        private void Dispose(bool disposable) {
            if (disposable) {
                if (_FeatureSection != null) {
                    _FeatureSection.Dispose();
                    _FeatureSection = null;
                }

                if (_FeatureDictionary != null) {
                    foreach (SOLRELIO.Feature.IFeature feature in _FeatureDictionary.Values) {
                        if (feature != null) {
                            // Unsubscribing before Dispose keeps a late read callback from
                            // reaching this manager.
                            feature.OnFeatureRead -= OnFeatureInitialized;
                            feature.Dispose();
                        }
                    }

                    _FeatureDictionary.Clear();
                    _FeatureDictionary = null;
                }

                if (_Device != null) {
                    _Device = null;
                }

            }
        }


        #region Members


        /// <summary>
        /// The device supplies the configuration, the type loader and the widget refresh. It is
        /// also passed to each feature constructor.
        /// </summary>
        private SOLRELIO.Network.IDevice _Device;

        // Cached Reference to the Device Config FeatureSection
        private SOLRELIO.Configuration.Section _FeatureSection;

        // Feature Dictionary storing feature instances
        private System.Collections.Generic.Dictionary<string, SOLRELIO.Feature.IFeature> _FeatureDictionary;
        
        /// <summary>
        /// The logger is set by both constructors and passed into every feature created.
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log;

        /// <summary>
        /// This is the backing delegate for AllFeaturesReadComplete, checked for null before each
        /// invoke.
        /// </summary>
        private AllFeaturesReadCompleteDelegate _AllFeaturesReadComplete;

        #endregion

    }

}
