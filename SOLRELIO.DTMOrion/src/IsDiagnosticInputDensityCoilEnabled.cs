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
    /// Class used to read Has Diagnostic Input Density Coil Enabled  from the device
    /// </summary>
    public class IsDiagnosticInputDensityCoilEnabled : FeatureBase, IFeature
    {
        private bool IsInputDensityEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsDiagnosticInputDensityCoilEnabled"/> class
        /// </summary>
        /// <param name="name">name of the feature</param>
        /// <param name="value">feature value</param>
        /// <param name="device">SOLRELIO Device object</param>
        /// <param name="logger">solrelio logger for logging</param>
        /// 
        public IsDiagnosticInputDensityCoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {

        }

        /// <summary>
        /// method to initialize feature
        /// </summary>
        public override void InitializeFeature()
        {
            // Without a device nothing is read or subscribed, and the feature never becomes
            // initialized.
            if(_Device == null)
            {
                return;
            }
            _Log.Info("Entering : IsDiagnosticInputDensityCoilEnabled :: Initialize");

            ItemCollection icol = new ItemCollection();
            icol.Add(new Item("EnableDiagnosticInputDensity"));


            // Unlike the mass and calibration features, this read uses priority 1.
            _Device.ReadAsync(new OperationContext { Priority = 1 }, icol, delegate (ReadResponse readResponse)
            {
                // A null reply skips both the value and the change subscription, so later device
                // changes are not tracked. Even an empty reply marks the feature ready.
                if (readResponse == null)
                {
                    _IsInitialized = true;
                    OnFeatureChanged(_FeatureName);
                    return;
                }

                if (StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Contains("EnableDiagnosticInputDensity"))
                        {
                            if (readResponse.ResultCollection["EnableDiagnosticInputDensity"].Value != null)
                            {
                                IsInputDensityEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableDiagnosticInputDensity"].Value);
                            }
                        }
                    }
                }
                else
                {
                    _Log.Error("IsDiagnosticInputDensityCoilEnabled :: Initialize : feature read failed.");
                }

                _IsInitialized = true;
                OnFeatureChanged(_FeatureName);


                // The device is checked again because the callback runs later, possibly after
                // _Device has been cleared.
                if(_Device == null)
                {
                    return;
                }

                IVariable v = _Device.GetOrCreateVariable("EnableDiagnosticInputDensity");

                if (v != null)
                {
                    try
                    {
                        // The cached variable value is applied after the reply and so takes
                        // precedence over it. A conversion failure is logged and the value read
                        // earlier is kept.
                        if (v.Value != null)
                        {
                            IsInputDensityEnabled = Convert.ToBoolean(v.Value);
                        }
                    }

                    catch (Exception se)
                    {
                        _Log.Error("IsDiagnosticInputDensityCoilEnabled :: Initialize : Exception Captured" + se);
                    }


                    // Upon value change event this tree node is updated with the new value, so no new readd is required
                    v.ValueChanged += new ValueChangedDelegate(enableInputDensityFrmHART_ValueChanged);

                }
            });

            _Log.Info("Exiting : IsDiagnosticInputDensityCoilEnabled :: Initialize");
        }


        private void enableInputDensityFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Null arguments are ignored, and the flag keeps its last value.
            if (args == null)
            {
                return;
            }
            if (args.Value != null)
            {
                try
                {
                    IsInputDensityEnabled = Convert.ToBoolean(args.Value);
                }
                catch (Exception)
                {
                    _Log.Error("IsDiagnosticInputDensityCoilEnabled :: enableInputDensityFrmHART_ValueChanged : Exception Captured-failed to convert 'EnableDiagnosticInputDensity' value to boolean in 'IsInputDensityEnabled' class");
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
            // The name is ignored; this reports the single density flag.
            if (IsInputDensityEnabled)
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
