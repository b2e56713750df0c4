/*
 * Reports, as a boolean flag, whether the device's EnableCorrectedVolFrmHART parameter is set.
 * InitializeFeature reads it once at low priority. The callback applies the read result, then the
 * device variable's current value, subscribes to its changes, and finally marks the feature
 * initialized and announces it. The change handler updates the flag for each non-null value, and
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
    public class IsVolumeInputCoilEnabled : FeatureBase, IFeature, IDisposable
    {
        /// <summary>
        /// Defaults to false. It is set in turn by the initial read, the variable's current value
        /// and later change events, and the last convertible value wins.
        /// </summary>
        private bool IsVolumeCoilEnabled;
        
        public IsVolumeInputCoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {
            
        }

        /// <summary>
        /// <see cref="IFeature.InitializeFeature"/>
        /// </summary>
        public override void InitializeFeature()
        {
            _Log.Info("Entering : IsVolumeInputCoilEnabled :: Initialize");


            ItemCollection dataCollection = new ItemCollection();
            dataCollection.Add(new Item("EnableCorrectedVolFrmHART"));

            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Low }, dataCollection,
                new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null)
                    {
                        // Any value that converts to boolean sets or clears the flag; a conversion
                        // that fails here is logged and keeps the previous flag state.
                        if (readResponse.ResultCollection.Contains("EnableCorrectedVolFrmHART") &&
                                 readResponse.ResultCollection["EnableCorrectedVolFrmHART"].Value != null)
                        {
                            try
                            {
                                IsVolumeCoilEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableCorrectedVolFrmHART"].Value);
                            }
                            catch (Exception ex)
                            {
                                _Log.Error("IsVolumeInputCoilEnabled :: Initialize : Exception Captured" + ex);
                            }
                        }
                        
                     }
                    else
                    {
                        _Log.Error("IsVolumeInputCoilEnabled :: Initialize : feature read failed.");
                    }
                    // The variable's current value is applied after the read result, so when both
                    // are present and convertible the variable decides; for example, a read of
                    // true followed by a variable value of false leaves the flag false.
                    IVariable volContainer = _Device.GetOrCreateVariable("EnableCorrectedVolFrmHART");
                    if (volContainer != null)
                    {
                        try
                        {
                            // A null variable value leaves the flag as the read set it.
                            if (volContainer.Value != null)
                            {
                                IsVolumeCoilEnabled = Convert.ToBoolean(volContainer.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            _Log.Error("IsVolumeInputCoilEnabled :: Initialize : Exception Captured" + ex);
                        }
                        volContainer.ValueChanged += new ValueChangedDelegate(enableCorrectedVolFrmHART_ValueChanged);
                    }
                    _IsInitialized = true;
                    this.OnFeatureChanged(_FeatureName);
                }));

            _Log.Info("Exiting : IsVolumeInputCoilEnabled :: Initialize");
        }
        /// <summary>
        /// Converts each non-null change with Convert.ToBoolean: true, "True" or a nonzero number
        /// sets the flag, and false, "False" or 0 clears it. Other text is logged and keeps the
        /// previous state.
        /// </summary>
        private void enableCorrectedVolFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                try
                {
                    IsVolumeCoilEnabled = Convert.ToBoolean(args.Value);
                }
                catch (Exception ex)
                {
                    _Log.Error("IsVolumeInputCoilEnabled :: enableCorrectedVolFrmHART_ValueChanged : Exception Captured-failed to convert 'EnableCorrectedVolFrmHART' value to boolean in 'IsInputCoilEnabled' class " + ex);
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
             return IsVolumeCoilEnabled;
        }

        #region IDispose
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
        #endregion

    }
}
