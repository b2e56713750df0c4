/*
 * Reports whether the device's CalibrationType parameter holds the value 3. InitializeFeature
 * reads the parameter once at low priority. Its callback checks the read result, then the device
 * variable's current value, subscribes to that variable's changes, and only then marks the feature
 * initialized and announces it. From then on the change handler keeps the flag current, and
 * IsFeatureEnabled returns it whatever name is asked.
 */
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System;

namespace SOLRELIO.DTMOrion
{
    public class IsCalTypeEnabled : FeatureBase, IFeature, IDisposable
    {
        /// <summary>
        /// False until a value of 3 is seen; the initialization steps only ever set the flag for
        /// that value and never clear it.
        /// </summary>
        private bool IsTypeEnabled;
        
        public IsCalTypeEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {
            
        }

        /// <summary>
        /// <see cref="IFeature.InitializeFeature"/>
        /// </summary>
        public override void InitializeFeature()
        {
            _Log.Info("Entering : IsCalTypeEnabled :: Initialize");


            ItemCollection dataCollection = new ItemCollection();
            // CalibrationType is requested without checking the configuration for a tag.
            dataCollection.Add(new Item("CalibrationType"));

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Low }, dataCollection,
                new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null)
                    {
                        // The value is compared by its string form, so a numeric 3 and the text
                        // "3" both match; any other value leaves the flag as it was.
                        if (readResponse.ResultCollection.Contains("CalibrationType") &&
                                 readResponse.ResultCollection["CalibrationType"].Value != null &&
                                 readResponse.ResultCollection["CalibrationType"].Value.ToString() == "3")
                        {
                            IsTypeEnabled = Convert.ToBoolean(readResponse.ResultCollection["CalibrationType"].Value);
                        }
                            
                     }
                    else
                    {
                        _Log.Error("IsCalTypeEnabled :: Initialize : feature read failed.");
                    }
                    // The variable's current value is checked as well, so a value already held
                    // there can set the flag even when the read failed.
                    IVariable calTypeContainer = _Device.GetOrCreateVariable("CalibrationType");
                    if (calTypeContainer != null)
                    {
                        try
                        {
                            if (calTypeContainer.Value != null &&
                                 calTypeContainer.Value.ToString() == "3")
                            {
                                IsTypeEnabled = Convert.ToBoolean(calTypeContainer.Value);
                            }

                        }
                        catch (Exception ex)
                        {
                            _Log.Error("IsCalTypeEnabled :: Initialize : Exception Captured" + ex);
                        }
                        calTypeContainer.ValueChanged += new ValueChangedDelegate(enableCalTypeFrmHART_ValueChanged);
                    }
                    // Initialization is flagged after the subscription is made, so by the time
                    // listeners are told, change events are already being tracked.
                    _IsInitialized = true;
                    this.OnFeatureChanged(_FeatureName);
                }));

            _Log.Info("Exiting : IsCalTypeEnabled :: Initialize");
        }
        /// <summary>
        /// Sets the flag only when the value is 3 and clears it for any other value.
        /// </summary>
        private void enableCalTypeFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null value leaves the flag unchanged.
            if (args.Value != null)
            {
                try
                {
                    IsTypeEnabled = args.Value.ToString() == "3";
                }
                catch (Exception)
                {
                    _Log.Error("IsCalTypeEnabled :: enableCalTypeFrmHART_ValueChanged : Exception Captured-failed to convert 'EnableCalTypeFrmHART' value to boolean in 'IsInputCoilEnabled' class");
                }
            }
        }
        /// <summary>
        /// <see cref="IFeature.IsFeatureEnabled"/>
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored; every query returns the same flag.
            return IsTypeEnabled;
        }

        #region IDispose
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
        #endregion

    }
}
