/*
 * Decides whether the CustodyTransfer, API and ED features are available. The decision comes from
 * a bit-coded feature key read from the device and from two HART flags that can override it.
 * InitializeFeature reads the key once at low priority; the callback marks the feature
 * initialized, announces the change, stores the key through UpdateResult and then subscribes to
 * the API and ED flag variables. The two flag handlers keep API and ED mutually exclusive:
 * enabling one clears the other and marks both as updated. IsFeatureEnabled prefers an updated
 * flag over the key bit for API and ED, while CustodyTransfer depends only on the key.
 */
using System;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System.Collections.Generic;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Represents the feature key handler
    /// </summary>
    public class FeatureKeyHandler : FeatureBase, IFeature, IDisposable
    {
        #region Constants & Fields
        private IVariable _APIFeatureKeyContainer;
        private IVariable _EDFeatureKeyContainer;
        /// <summary>
        /// Bit mask from the device, where bit value 1 means CustodyTransfer, 8 means API and 16
        /// means ED. It stays 0 until a read or change stores a value, so every feature reads as
        /// disabled until then.
        /// </summary>
        private UInt32 _FeatureKey;
        /// <summary>
        /// IsFeatureEnabled tests the same masks as literals, so changing a key here alone does not
        /// change its results.
        /// </summary>
        private Dictionary<int, string> _FeatureMap;
        private bool _IsAPIEnabled;
        /// <summary>
        /// Each Updated flag is set once a HART flag event has decided that feature; from then on
        /// IsFeatureEnabled returns the stored flag and ignores the key bit.
        /// </summary>
        private bool _IsAPIUpdated;
        private bool _IsEDEnabled;
        private bool _IsEDUpdated;
        
        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name">Feature name</param>
        /// <param name="value">Feature value</param>
        /// <param name="device">Device</param>
        /// <param name="logger">Logger</param>
        public FeatureKeyHandler(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {
            _FeatureMap = new Dictionary<int, string>();
            _FeatureMap[1] = "CustodyTransfer";
            _FeatureMap[8] = "API";
            _FeatureMap[16] = "ED";
        }

        /// <summary>
        /// <see cref="IFeature.InitializeFeature"/>
        /// </summary>
        public override void InitializeFeature()
        {
            _Log.Info("Entering : FeatureKeyHandler :: Initialize");


            ItemCollection dataCollection = new ItemCollection();

            // Without a configuration tag for FeatureKeyCode, the read goes out with an empty
            // collection and the key stays 0.
            if (_Device.FDADeviceConfiguration.GetDataItemTag("FeatureKeyCode") != null)
            {
                dataCollection.Add(new Item("FeatureKeyCode"));
            }

            _Log.Debug("FeatureKeyHandler :: Initialize : read the featureKey.");
            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Low }, dataCollection,
                new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    // The feature is flagged initialized and announced before the key is stored,
                    // so a listener that queries synchronously during OnFeatureChanged still sees
                    // the previous key, which is 0 on the first run.
                    _IsInitialized = true;
                    this.OnFeatureChanged(_FeatureName);
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null)
                    {

                        UpdateResult(readResponse.ResultCollection);
                     }
                    else
                    {
                        _Log.Error("FeatureKeyHandler :: Initialize : feature read failed.");
                    }
                    // Subscribing after the read means flag changes raised before the read
                    // completes are not handled.
                    _APIFeatureKeyContainer = _Device.GetOrCreateVariable("PetroleumMeasurementFeature_Hart");
                    if (_APIFeatureKeyContainer != null)
                    {
                        _APIFeatureKeyContainer.ValueChanged += new ValueChangedDelegate(API_ValueChanged);
                    }
                    _EDFeatureKeyContainer = _Device.GetOrCreateVariable("ConcentrationMeasurementFeature_Hart");
                    if (_EDFeatureKeyContainer != null)
                    {
                        _EDFeatureKeyContainer.ValueChanged += new ValueChangedDelegate(ED_ValueChanged);
                    }
                }));

            _Log.Info("Exiting : FeatureKeyHandler :: Initialize");
        }
        #region Private Methods

        /// <summary>
        /// Stores FeatureKeyCode as an unsigned 32-bit value. A missing entry leaves the key as it
        /// was, and so does a value that cannot be converted, such as a negative number or
        /// non-numeric text, which is also logged.
        /// </summary>
        private void UpdateResult(ItemValueResultCollection dataCollection)
        {
            try
            {
                if (dataCollection != null && dataCollection.Contains("FeatureKeyCode"))
                {
                    ItemValueResult dataResult = dataCollection["FeatureKeyCode"];
                    try
                    {
                        _FeatureKey = Convert.ToUInt32(dataResult.Value);
                    }
                    catch (Exception exc)
                    {
                        _Log.Error("FeatureKeyHandler :: Initialize : Exception Captured" + exc);
                    }

                }
            }
            catch (Exception generalException)
            {
                _Log.Error("FeatureKeyHandler :: Initialize : Exception Captured in FeatureKey " + generalException.InnerException);
            }
        }

        private void API_ValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            try
            {
                if (args != null && args.Value != null)
                {
                    // Setting API to true enables API, disables ED and marks both as updated, so
                    // key bits no longer matter for either. Setting API to false clears only API
                    // and leaves ED's state as it was.
                    _IsAPIEnabled = Convert.ToBoolean(args.Value);
                    if (_IsAPIEnabled)
                    {
                        _IsEDEnabled = false;
                        _IsEDUpdated = true;
                    }
                    _IsAPIUpdated = true;
                }
            }
            catch (Exception exc)
            {
                _Log.Error("FeatureKeyHandler :: API_ValueChanged : Exception Captured" + exc);
            }
        }

        private void ED_ValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            try
            {
                if (args != null && args.Value != null)
                {
                    // Mirrors the API handler: setting ED to true forces API to false and also
                    // marks API as updated.
                    _IsEDEnabled = Convert.ToBoolean(args.Value);
                    if (_IsEDEnabled)
                    {
                        _IsAPIUpdated = true;
                        _IsAPIEnabled = false;
                    }
                    _IsEDUpdated = true;

                }
            }
            catch (Exception exc)
            {
                // This handler logs through the device's logger rather than through _Log.
                _Device.Logger.Error("FeatureKeyHandler :: ED_ValueChanged : Exception Captured" + exc);
            }
        }

        /// <summary>
        /// Replaces the key with a changed FeatureKeyCode value; null arguments are ignored, and a
        /// failed conversion is logged and keeps the old key.
        /// </summary>
        private void featureKeyCodeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {

                if (args != null && args.Value != null)
                {
                    _FeatureKey = Convert.ToUInt32(args.Value);
                }
            }
            catch (Exception exc)
            {
                _Log.Error("FeatureKeyHandler :: featureKeyCodeContainer_ValueChanged : Exception Captured" + exc);
            }
        }

        /// <summary>
        /// <see cref="IFeature.IsFeatureEnabled"/>
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsFeatureEnabled(string name)
        {
            // Example: key 9 (binary 1001) with no flag updates gives CustodyTransfer true, API
            // true and ED false. Once the ED flag is set true, ED returns true and API returns
            // false even though bit 8 is still set.
            if (name == "ED")
            {
                if (_IsEDUpdated)
                {
                    return _IsEDEnabled;
                }
                else if ((_FeatureKey & 16u) != 0)
                {
                    return true;
                }
            }
            else if (name == "API")
            {
                if (_IsAPIUpdated)
                {
                    return _IsAPIEnabled;
                }
                else if ((_FeatureKey & 8u) != 0)
                {
                    return true;
                }
            }

            else if (name == "CustodyTransfer")
            {
                if ((_FeatureKey & 1u) != 0)
                {
                    return true;
                }
            }
            // Any other name, or a clear bit with no flag override, returns false.
            return false;
        }

        #endregion
        #region IDispose
        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        #endregion

    }
}
