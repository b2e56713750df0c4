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
    /// Class used to read Mass Input Coil Enabled from the device
    /// </summary>
    public class IsMassInputCoilEnabled: FeatureBase, IFeature
    {
        private bool IsMassCoilEnabled;
        private const int CACHE_TIME = 15000; // 15 seconds 
        private System.DateTime lastUpdatedTime = System.DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsMassInputCoilEnabled"/> class
        /// </summary>
        /// <param name="name">name of the feature</param>
        /// <param name="value">feature value</param>
        /// <param name="device">SOLRELIO Device object</param>
        /// <param name="logger">solrelio logger for logging</param>
        /// 
        public IsMassInputCoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {

        }

        /// <summary>
        /// method to initialize feature
        /// </summary>
        public override void InitializeFeature()
        {
           // Reads the mass-flow flag once and then subscribes to changes. The read is
           // asynchronous, so this method returns before the callback runs, and the flag stays
           // false until a good read or a change event arrives.
           _Log.Info("Entering : IsMassInputCoilEnabled :: Initialize");

            ItemCollection icol = new ItemCollection();
            icol.Add(new Item("EnableMassFlowCalcFrmHART"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, icol, delegate (ReadResponse readResponse)
            {
                // The feature is marked initialized and the change is raised after the read has
                // been handled, once the new value has been assigned; a failed read still counts
                // as initialized, so waiters on all features (OrionDownloadManager) go on.
                if (StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Contains("EnableMassFlowCalcFrmHART"))
                        {
                            if (readResponse.ResultCollection["EnableMassFlowCalcFrmHART"].Value != null)
                            {
                                // Convert.ToBoolean throws on a string that is not "True" or
                                // "False". A value that cannot be converted is logged, as in the change handler.
                                try
                                {
                                    IsMassCoilEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableMassFlowCalcFrmHART"].Value);
                                    lastUpdatedTime = System.DateTime.Now;
                                }
                                catch (Exception)
                                {
                                    _Log.Error("IsMassInputCoilEnabled :: Initialize : failed to convert 'EnableMassFlowCalcFrmHART' value to boolean.");
                                }
                            }
                        }
                    }
                }
                else
                {
                    _Log.Error("IsMassInputCoilEnabled :: Initialize : feature read failed.");
                }
                _IsInitialized = true;
                OnFeatureChanged(_FeatureName);


                // The subscription happens inside the callback on every path, including a failed
                // read, so updates are still tracked after a bad first read.
                IVariable v = _Device.GetOrCreateVariable("EnableMassFlowCalcFrmHART");

                if (v != null)
                {
                    // Upon value change event this tree node is updated with the new value, so no new readd is required
                    v.ValueChanged += new ValueChangedDelegate(enableMassFlowCalcFrmHART_ValueChanged);
                }
            });

            _Log.Info("Exiting : IsMassInputCoilEnabled :: Initialize");
        }


        private void enableMassFlowCalcFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            
            if (args.Value != null)
            {
                try
                {
                    // A value that cannot be converted is logged and the previous flag is kept.
                    IsMassCoilEnabled = Convert.ToBoolean(args.Value);
                }
                catch (Exception)
                {
                    _Log.Error("IsMassInputCoilEnabled :: Initialize : Exception Captured-failed to convert 'EnableMassFlowCalcFrmHART' value to boolean in 'IsInputCoilEnabled' class");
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
            // The name argument is ignored, and the same flag is returned for any name.
            return IsMassCoilEnabled;
        }

        #region IFeature Members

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
