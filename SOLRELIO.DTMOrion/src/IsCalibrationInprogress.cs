/*
 * Tracks whether the device reports a calibration in progress, and IsFeatureEnabled returns that
 * value for any name. InitializeFeature starts one asynchronous read of 14_CalibrationInProgress.
 * Its callback stores the value when the read status is good, then subscribes to the device
 * variable's ValueChanged so the flag follows later changes. The initial value comes only from the
 * read reply; the variable's cached value is not read here.
 */
namespace SOLRELIO.DTMOrion
{
    using System;
    using System.Linq;

    using SOLRELIO;
    using SOLRELIO.Client;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.Util;
    using SOLRELIO.Network;
    using SOLRELIO.Feature;

    using SOLRELIO.Common;

    /// <summary>
    /// Class used to read IsCalibrationInProgress from the device
    /// </summary>
    public class IsCalibrationInProgress : FeatureBase, IFeature
    {
        /// <summary>
        /// False until the read or a change event delivers a convertible value.
        /// </summary>
        private bool _isCalibrationInProgress;
        private const int CACHE_TIME = 15000; // 15 seconds 
        /// <summary>
        /// Set to the local time when the initial read stores a value. Change events do not update
        /// it.
        /// </summary>
        private System.DateTime lastUpdatedTime = System.DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsCalibrationInProgress"/> class
        /// </summary>
        /// <param name="name">name of the feature</param>
        /// <param name="value">feature value</param>
        /// <param name="device">SOLRELIO Device object</param>
        /// <param name="logger">solrelio logger for logging</param>
        /// 
        public IsCalibrationInProgress(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {

        }

        /// <summary>
        /// method to initialize feature
        /// </summary>
        public override void InitializeFeature()
        {
           _Log.Info("Entering : IsCalibrationInProgress :: Initialize");

            ItemCollection icol = new ItemCollection();
            icol.Add(new Item("14_CalibrationInProgress"));

            // The callback runs when the read completes, so the "Exiting" log can appear before
            // the value is stored.
            _Device.ReadAsync(new OperationContext { Priority = 0 }, icol, delegate (ReadResponse readResponse)
            {
                // Set first, so a failed read still marks the feature initialized. This callback
                // raises no FeatureChanged.
                _IsInitialized = true;

                if (StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Contains("14_CalibrationInProgress"))
                        {
                            if (readResponse.ResultCollection["14_CalibrationInProgress"].Value != null)
                            {
                                // Convert.ToBoolean accepts booleans, numbers (nonzero is true)
                                // and the strings "True" or "False".
                                _isCalibrationInProgress = Convert.ToBoolean(readResponse.ResultCollection["14_CalibrationInProgress"].Value);
                                lastUpdatedTime = System.DateTime.Now;
                            }
                        }
                    }
                }
                else
                {
                    _Log.Error("IsCalibrationInProgress :: Initialize : feature read failed.");
                }


                // The subscription is made whether the read succeeded or failed, so a later device
                // change can still set the flag.
                IVariable v = _Device.GetOrCreateVariable("14_CalibrationInProgress");
               

                if (v != null)
                {
                    v.ValueChanged += new ValueChangedDelegate(isCalibrationInProgressContainer_ValueChanged);
                }
            });

            _Log.Info("Exiting : IsCalibrationInProgress :: Initialize");
        }

        /// <summary>
        /// Null values are ignored, and values that cannot be converted are logged; in both cases
        /// the previous flag is kept.
        /// </summary>
        private void isCalibrationInProgressContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                try
                {
                    _isCalibrationInProgress = Convert.ToBoolean(args.Value);
                }
                catch (Exception)
                {
                    _Log.Error("IsCalibrationInProgress :: Initialize : Exception Captured-failed to convert '14_CalibrationInProgress' value to boolean in 'IsCalibrationInProgress' class");
                }
            }

        }

        /// <summary>
        /// method to check if the given feature is enabled
        /// </summary>
        /// <param name="name">name of the feature</param>
        /// <returns>true if the give feature is enabled</returns>
        public new bool IsFeatureEnabled(string name)
        {
            // The name is not used.
            return _isCalibrationInProgress;
        }

        #region IFeature Members

        /// <summary>
        /// These explicit interface members forward to FeatureBase, so interface callers and
        /// base-class callers share one state and one event.
        /// </summary>
        bool IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        /// <summary>
        /// event fired when the feature changed
        /// </summary>
        event FeatureChangedDelegate IFeature.FeatureChanged
        {
            add
            {
                base.FeatureChanged += value;
            }

            remove
            {
                base.FeatureChanged -= value;
            }
        }


        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        #endregion


    }
}
