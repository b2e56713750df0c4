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
    /// Class used to Active Calibration Type from the device
    /// </summary>
    public class ActiveCalibrationType: FeatureBase, IFeature
    {
        /// <summary>
        /// -1 means no slot has been read yet. Since it matches none of the names below, every slot
        /// reports false until a value arrives.
        /// </summary>
        private int _ActiveCalibration = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveCalibrationType"/> class
        /// </summary>
        /// <param name="name">name of the feature</param>
        /// <param name="value">feature value</param>
        /// <param name="device">SOLRELIO Device object</param>
        /// <param name="logger">solrelio logger for logging</param>
        /// 
        public ActiveCalibrationType(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {

        }

        /// <summary>
        /// method to initialize feature
        /// </summary>
        public override void InitializeFeature()
        {
           // Reads the active calibration slot as a number from 0 to 3 and keeps it current
           // through the variable's change event.
           _Log.Info("Entering : IsCalTypeEnabled :: Initialize");

            ItemCollection icol = new ItemCollection();
            icol.Add(new Item("ActiveCalibration"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, icol, delegate (ReadResponse readResponse)
            {
                // Initialized and notified once the read has been handled, so a listener reacting
                // at once reads the new value.
                if (StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Contains("ActiveCalibration"))
                        {
                            if (readResponse.ResultCollection["ActiveCalibration"].Value != null)
                            {
                                // Convert.ToInt16 throws on a non-numeric or out-of-range value,
                                // and this read is not guarded by a try.
                                _ActiveCalibration = Convert.ToInt16(readResponse.ResultCollection["ActiveCalibration"].Value);
                                
                            }
                        }
                    }
                }
                else
                {
                    _Log.Error("IsCalTypeEnabled :: Initialize : feature read failed.");
                }
                _IsInitialized = true;
                OnFeatureChanged(_FeatureName);


                IVariable v = _Device.GetOrCreateVariable("ActiveCalibration");

                if (v != null)
                {
                    // Upon value change event this tree node is updated with the new value, so no new readd is required
                    try
                    {
                        // The variable's cached value is applied after the reply, so when both
                        // exist it replaces the value just read.
                        if (v.Value != null)
                        {
                            _ActiveCalibration = Convert.ToInt16(v.Value);
                        }
                    }

                    catch(Exception se)
                    {
                        _Log.Error("IsCalTypeEnabled :: Initialize : Exception Captured" + se);
                    }
                   
                    v.ValueChanged += new ValueChangedDelegate(enableCalTypeFrmHART_ValueChanged);

                    
                }
            });

            _Log.Info("Exiting : IsCalTypeEnabled :: Initialize");
        }


        private void enableCalTypeFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            
            if (args.Value != null)
            {
                try
                {
                    _ActiveCalibration = Convert.ToInt16(args.Value);
                }
                catch (Exception)
                {
                    _Log.Error("IsCalTypeEnabled :: enableCalTypeFrmHART_ValueChanged : Exception Captured-failed to convert 'EnableCalTypeFrmHART' value to boolean in 'IsInputCoilEnabled' class");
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
			// Each name maps to one slot. For example, _ActiveCalibration 2 makes only
			// "IsActiveCalibrationTypeThree" true, and any other name or value returns false.
			if (name == "IsActiveCalibrationTypeOne" && _ActiveCalibration == 0)
            {
                return true;
            }
			else if(name == "IsActiveCalibrationTypeTwo" && _ActiveCalibration == 1)
            {
                return true;
            }
			else if (name == "IsActiveCalibrationTypeThree" && _ActiveCalibration == 2)
            {
                return true;
            }
			else if (name == "IsActiveCalibrationTypeFour" && _ActiveCalibration == 3)
            {
                return true;
            }
            return false;        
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
