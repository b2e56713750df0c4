/*
 * Tracks whether the device reports calculated diagnostic density as enabled, and keeps that in
 * one boolean that IsFeatureEnabled returns. InitializeFeature starts one asynchronous read of
 * EnableCalculatedDiagnosticDensity. Its callback stores the value from the reply, then overwrites
 * it with the device variable's current value if that is set. It then subscribes to the variable's
 * ValueChanged, so later device changes keep the flag current. The flag stays false until a read
 * or a change event supplies a convertible value.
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
    /// Class used to read Has Calculated Diagnostic Density Coil Enabled  from the device
    /// </summary>
    public class IsCalculatedDiagnosticDensityCoilEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// Written by the read callback and by the change handler. It is false by default, so a
        /// failed or empty read leaves the feature reported as disabled.
        /// </summary>
        private bool IsCalculatedDensityEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsCalculatedDiagnosticDensityCoilEnabled"/> class
        /// </summary>
        /// <param name="name">name of the feature</param>
        /// <param name="value">feature value</param>
        /// <param name="device">SOLRELIO Device object</param>
        /// <param name="logger">solrelio logger for logging</param>
        /// 
        public IsCalculatedDiagnosticDensityCoilEnabled(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {

        }

        /// <summary>
        /// method to initialize feature
        /// </summary>
        public override void InitializeFeature()
        {
            // With no device there is nothing to read, so no callback is scheduled and the feature
            // stays uninitialized.
            if (_Device == null)
            {
                return;
            }
            _Log.Info("Entering : IsCalculatedDiagnosticDensityCoilEnabled :: Initialize");

            ItemCollection icol = new ItemCollection();
            icol.Add(new Item("EnableCalculatedDiagnosticDensity"));

            // The callback runs when the read completes, so the "Exiting" log below can come first
            // and the flag may still be false when this method returns.
            _Device.ReadAsync(new OperationContext { Priority = 1 }, icol, delegate (ReadResponse readResponse)
            {
                // Set before any check, so a null or failed reply still marks the feature
                // initialized.
                _IsInitialized = true;

                // A null reply returns here and skips both the value and the ValueChanged
                // subscription.
                if (readResponse == null)
                {
                    return;
                }

                if (StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Contains("EnableCalculatedDiagnosticDensity"))
                        {
                            if (readResponse.ResultCollection["EnableCalculatedDiagnosticDensity"].Value != null)
                            {
                                // Convert.ToBoolean accepts booleans, numbers (nonzero is true)
                                // and the strings "True" or "False". It throws for other strings.
                                IsCalculatedDensityEnabled = Convert.ToBoolean(readResponse.ResultCollection["EnableCalculatedDiagnosticDensity"].Value);
                            }
                        }
                    }
                }
                else
                {
                    _Log.Error("IsCalculatedDiagnosticDensityCoilEnabled :: Initialize : feature read failed.");
                }

                // Checked again because the callback can run after InitializeFeature has returned.
                if (_Device == null)
                {
                    return;
                }

                IVariable v = _Device.GetOrCreateVariable("EnableCalculatedDiagnosticDensity");

                if (v != null)
                {
                    try
                    {
                        if (v.Value != null)
                        {
                            // When the variable already holds a value, it replaces the value just
                            // taken from the reply.
                            IsCalculatedDensityEnabled = Convert.ToBoolean(v.Value);
                        }
                    }

                    catch (Exception se)
                    {
                        _Log.Error("IsCalculatedDensityEnabled :: Initialize : Exception Captured" + se);
                    }



                    // Upon value change event this tree node is updated with the new value, so no new readd is required
                    v.ValueChanged += new ValueChangedDelegate(enableInputDensityFrmHART_ValueChanged);

                }
            });

            _Log.Info("Exiting : IsCalculatedDensityEnabled :: Initialize");
        }


        /// <summary>
        /// Runs on each device change of EnableCalculatedDiagnosticDensity. A null value is
        /// ignored, and a value that cannot be converted is logged; in both cases the previous flag
        /// is kept.
        /// </summary>
        private void enableInputDensityFrmHART_ValueChanged(object sender, ValueChangedEventArgs args)
        {

            if (args.Value != null)
            {
                try
                {
                    IsCalculatedDensityEnabled = Convert.ToBoolean(args.Value);
                }
                catch (Exception)
                {
                    _Log.Error("IsCalculatedDiagnosticDensityCoilEnabled :: enableInputDensityFrmHART_ValueChanged : Exception Captured-failed to convert 'EnableCalculatedDiagnosticDensity' value to boolean in 'IsCalculatedDensityEnabled' class");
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
            // The name argument is not used, so every name gets the same stored flag.
            if (IsCalculatedDensityEnabled)
            {
                return true;
            }
            return false;
        }

        #region IFeature Members

        /// <summary>
        /// These explicit IFeature members forward to FeatureBase, so callers using the interface
        /// see the base class's state and event.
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
