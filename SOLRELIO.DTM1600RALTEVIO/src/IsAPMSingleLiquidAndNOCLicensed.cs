/*
 * Four feature checks decide whether advanced phase measurement options apply, each built the same
 * way on FeatureBase. The license check reads no device item; it combines the device's own APM
 * license flags at query time. The two phase measurement classes keep SnapShotOutputType as an
 * int, and the external watercut class keeps APMExternalWatercutInput as a bool. Each of these
 * three fills its field from a high-priority read callback, the variable's cached value read
 * during InitializeFeature, and a ValueChanged handler. IsFeatureEnabled reads only that field,
 * plus the license flags in the net oil class.
 */
using System;
using System.Linq;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Gets the Permission for Features for APM SingleLiquid and NOC
    /// </summary>
    internal class IsAPMSingleLiquidAndNOCLicensed : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public IsAPMSingleLiquidAndNOCLicensed(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initializes variables requried for the featue 
        /// </summary>
        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                _Log.Error("IsAPMSingleLiquidAndNOCLicensed :: InitializeFeature : _Device is null");
                return;
            }
            // No device item is needed because IsFeatureEnabled queries the device's license flags
            // when called, so the feature is marked initialized immediately.
            _IsInitialized = true;
        }

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            if (this._Device == null)
            {
                _Log.Error("IsAPMSingleLiquidAndNOCLicensed :: IsFeatureEnabled : _Device is null");
                return false;
            }
            // The four flags are fetched on every call rather than cached, so a license change on
            // the device shows on the next query. The name argument plays no part in the result.
            bool IsAPMManualOnlyLicensed = this._Device.IsFeatureEnabled("IsAPMManualOnlyLicensed");
            bool IsAPMSingleLiquidlicensed = this._Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed");
            bool IsAPMTMRGaslicensed = this._Device.IsFeatureEnabled("IsAPMTMRGasLicensed");
            bool IsAPMPVRLiquidlicensed = this._Device.IsFeatureEnabled("IsAPMPVRLiquidLicensed");

            // The four terms reduce to two cases. The result is true when ManualOnly is licensed,
            // or when PVRLiquid is licensed and either SingleLiquid is licensed or TMRGas is not.
            // For example, PVRLiquid and TMRGas without SingleLiquid gives false, while PVRLiquid
            // alone gives true. Without ManualOnly or PVRLiquid the result is always false.
            if (IsAPMManualOnlyLicensed || (IsAPMSingleLiquidlicensed && IsAPMPVRLiquidlicensed && IsAPMTMRGaslicensed) || (IsAPMPVRLiquidlicensed && !IsAPMSingleLiquidlicensed && !IsAPMTMRGaslicensed) || (IsAPMSingleLiquidlicensed && IsAPMPVRLiquidlicensed && !IsAPMTMRGaslicensed))
            {
                return true;
            }
            return false;
        }

        #region IFeature Implementation

        bool IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        event FeatureChangedDelegate IFeature.FeatureChanged
        {
            add { this.FeatureChanged += value; }
            remove { this.FeatureChanged -= value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the SnapShotOutputType value and maps it to four phase advisor queries.
    /// </summary>
    internal class AdavancePhaseMeasurementFeatures : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Last SnapShotOutputType value converted with Convert.ToInt32. It starts at 0, which
        /// makes every query below return false until a value arrives.
        /// </summary>
        private int _PhaseMeasurement;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public AdavancePhaseMeasurementFeatures(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initializes variables requried for the featue 
        /// </summary>
        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                _Log.Error("AdavancePhaseMeasurementFeatures :: InitializeFeature : _Device is null");
                return;
            }
            SOLRELIO.Data.ItemCollection itemCollection = new SOLRELIO.Data.ItemCollection();
            itemCollection.Add(new SOLRELIO.Data.Item("SnapShotOutputType"));

            this._Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, itemCollection, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                // _IsInitialized is set on every response, but _PhaseMeasurement changes only when
                // the collection contains the item with a non-null Value.
                this._IsInitialized = true;
                if (readResponse != null && readResponse.ResultCollection != null)
                {
                    // Contains is checked before indexing. UpdateResult repeats the same checks,
                    // so it stays usable with any result collection.
                    if (readResponse.ResultCollection.Contains("SnapShotOutputType"))
                    {
                        if (readResponse.ResultCollection["SnapShotOutputType"].Value != null)
                            UpdateResult(readResponse.ResultCollection);
                    }
                }
            });

            // The cached value is applied synchronously, and a later read callback or change
            // notification overwrites it.
            SOLRELIO.Data.IVariable variable = this._Device.GetOrCreateVariable("SnapShotOutputType");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    // Convert.ToInt32 converts numbers and numeric strings, so "3" stores 3. A
                    // value it cannot convert raises an exception rather than leaving the field
                    // unchanged.
                    _PhaseMeasurement = Convert.ToInt32(variable.Value);
                }
                variable.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(OnValueChanged);
            }
        }

        /// <summary>
        /// Updates the stored type on each change notification. A null value is ignored and keeps
        /// the previous type.
        /// </summary>
        void OnValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _PhaseMeasurement = Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// Used by the read callback to pull SnapShotOutputType out of a result collection,
        /// skipping an absent item or a null entry or Value.
        /// </summary>
        private void UpdateResult(SOLRELIO.Data.ItemValueResultCollection itemValueResultCollection)
        {
            if (itemValueResultCollection.Contains("SnapShotOutputType"))
            {
                SOLRELIO.Data.ItemValueResult ivr = itemValueResultCollection["SnapShotOutputType"];
                if (ivr != null)
                {
                    if (ivr.Value != null)
                    {
                        _PhaseMeasurement = Convert.ToInt32(ivr.Value); 
                    }
                }
            }
        }

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool result = false;
            if (this._Device == null)
            {
                _Log.Error("AdavancePhaseMeasurementFeatures :: IsFeatureEnabled : _Device is null");
                return false;
            }

            // Any non-zero value enables advance phase measurement. Values 2 or 4 select NOC, 1 or
            // 3 select single liquid, and 5 selects TMR. For example, a value of 3 answers true
            // for IsAdvancePhaseMeasurement and IsSingleLiquidPhaseAdvisorFeature, and false for
            // the other two. A value of 6 answers true only for IsAdvancePhaseMeasurement.
            switch (name)
            {
                case "IsAdvancePhaseMeasurement":
                    result = (_PhaseMeasurement != 0);
                    break;
                case "IsNOCPhaseAdvisorFeature":
                    if (_PhaseMeasurement == 2 || _PhaseMeasurement == 4)
                        result = true;
                    break;
                case "IsSingleLiquidPhaseAdvisorFeature":
                    if (_PhaseMeasurement == 1 || _PhaseMeasurement == 3)
                        result = true;
                    break;
                case "IsTMRPhaseAdvisorFeature":
                    if (_PhaseMeasurement == 5)
                        result = true;
                    break;
                // Unrecognised or null names return false.
                default:
                    result = false;
                    break;

            }
            return result;
        }

        #region IFeature Implementation

        bool IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        event FeatureChangedDelegate IFeature.FeatureChanged
        {
            add { this.FeatureChanged += value; }
            remove { this.FeatureChanged -= value; }
        }
        #endregion
    }

    /// <summary>
    /// Tracks SnapShotOutputType the same way as AdavancePhaseMeasurementFeatures and combines it
    /// with the device's APM license flags in IsFeatureEnabled.
    /// </summary>
    internal class AdavancePhaseMeasurementNetOilAPMVariables : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Last converted SnapShotOutputType. Its starting value 0 matches no condition in
        /// IsFeatureEnabled, so queries return false until a value arrives.
        /// </summary>
        private int _PhaseMeasurement;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public AdavancePhaseMeasurementNetOilAPMVariables(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initializes variables requried for the featue 
        /// </summary>
        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                _Log.Error("AdavancePhaseMeasurementNetOilAPMVariables :: InitializeFeature : _Device is null");
                return;
            }
            SOLRELIO.Data.ItemCollection itemCollection = new SOLRELIO.Data.ItemCollection();
            itemCollection.Add(new SOLRELIO.Data.Item("SnapShotOutputType"));
            
            this._Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, itemCollection, 
                delegate(SOLRELIO.Client.ReadResponse readResponse)
                {
                    // Marks the feature initialized even when the response lacks a usable
                    // SnapShotOutputType.
                    this._IsInitialized = true;
                    if (readResponse != null && readResponse.ResultCollection != null)
                    {
                        if (readResponse.ResultCollection.Contains("SnapShotOutputType"))
                        {
                            if (readResponse.ResultCollection["SnapShotOutputType"].Value != null)
                                UpdateResult(readResponse.ResultCollection);
                        }
                    }
                });

            // The cached value and change subscription are set up without waiting for the read, so
            // whichever source reports last decides _PhaseMeasurement.
            SOLRELIO.Data.IVariable variable = this._Device.GetOrCreateVariable("SnapShotOutputType");
            if (variable != null)
            {
                if (variable.Value != null )
                {
                    _PhaseMeasurement = Convert.ToInt32(variable.Value);
                }
                variable.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(OnValueChanged);
            }
        }

        void OnValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _PhaseMeasurement = Convert.ToInt32(args.Value);
            }
        }

        private void UpdateResult(SOLRELIO.Data.ItemValueResultCollection itemValueResultCollection)
        {
            if (itemValueResultCollection.Contains("SnapShotOutputType"))
            {
                SOLRELIO.Data.ItemValueResult ivr = itemValueResultCollection["SnapShotOutputType"];
                if (ivr != null) 
                { 
                    if (ivr.Value != null)
                    {
                        _PhaseMeasurement = Convert.ToInt32(ivr.Value); 
                    }
                }
            }
        }
            
        /// <summary>
        /// if APMManualOnly License and NetOilAPMVariables expected  then true
        /// If SingleLiquid ,NOC,TMR  License and Expected Values are 2,4,6 then true
        /// otherwise false
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool result = false;
            if (this._Device == null)
            {
                _Log.Error("AdavancePhaseMeasurementNetOilAPMVariables :: IsFeatureEnabled : _Device is null");               
                return false;
            }
            // License flags are queried from the device on each call. The name argument plays no
            // part in the result.
            bool IsAPMManualOnlyLicensed = this._Device.IsFeatureEnabled("IsAPMManualOnlyLicensed");
            bool IsAPMSingleLiquidlicensed = this._Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed");
            bool IsAPMTMRGaslicensed = this._Device.IsFeatureEnabled("IsAPMTMRGasLicensed");
            bool IsAPMPVRLiquidlicensed = this._Device.IsFeatureEnabled("IsAPMPVRLiquidLicensed");

            // The six terms reduce to two cases. Type 4 is always true, whatever the licenses.
            // Types 2 and 6 are true when ManualOnly or PVRLiquid is licensed. Every other type is
            // false, because the SingleLiquid and TMRGas terms only add cases the PVRLiquid term
            // already covers. For example, type 6 with only SingleLiquid licensed gives false, and
            // type 2 with PVRLiquid licensed gives true.
            if ((IsAPMManualOnlyLicensed && (_PhaseMeasurement == 2 || _PhaseMeasurement == 6))
                || (_PhaseMeasurement == 4)
                || (IsAPMPVRLiquidlicensed && (_PhaseMeasurement == 2 || _PhaseMeasurement == 6 || _PhaseMeasurement == 4))
                || (IsAPMSingleLiquidlicensed && IsAPMPVRLiquidlicensed && (_PhaseMeasurement == 2 || _PhaseMeasurement == 4))
                || (IsAPMSingleLiquidlicensed && IsAPMPVRLiquidlicensed && IsAPMTMRGaslicensed && (_PhaseMeasurement == 2 || _PhaseMeasurement == 4))
                || (IsAPMPVRLiquidlicensed && IsAPMTMRGaslicensed && _PhaseMeasurement == 6))
            {                
                result = true;
            }
            
            return result;
        }

        #region IFeature Implementation

        bool IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        event FeatureChangedDelegate IFeature.FeatureChanged
        {
            add { this.FeatureChanged += value; }
            remove { this.FeatureChanged -= value; }
        }
        #endregion
    }

    /// <summary>
    /// is External watercut Enabled
    /// </summary>
    internal class IsExternalWaterCutEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Last converted APMExternalWatercutInput value. It is false until a value arrives, so the
        /// feature reports disabled before the first read.
        /// </summary>
        bool isExternalWaterCutEnabled =false ;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public IsExternalWaterCutEnabled(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initializes variables requried for the featue 
        /// </summary>
        public override void InitializeFeature()
        {
            // Returns without logging, leaving the feature uninitialized.
            if (this._Device == null)
            {                
                return;
            }

            SOLRELIO.Data.ItemCollection itemCollection = new SOLRELIO.Data.ItemCollection();
            itemCollection.Add(new SOLRELIO.Data.Item("APMExternalWatercutInput"));

            this._Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, itemCollection, 
                delegate(SOLRELIO.Client.ReadResponse readResponse)
                {
                   this._IsInitialized = true;
                   // A null response or Value leaves the previous setting. Convert.ToBoolean
                   // parses the text "True" or "False" and treats a non-zero number as true and
                   // zero as false.
                   if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["APMExternalWatercutInput"].Value != null)
                   {
                       isExternalWaterCutEnabled = Convert.ToBoolean(readResponse.ResultCollection["APMExternalWatercutInput"].Value);
                   }
                });

            // The cached value is applied at once, and the change handler keeps the flag current
            // afterwards.
            SOLRELIO.Data.IVariable variable = this._Device.GetOrCreateVariable("APMExternalWatercutInput");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    isExternalWaterCutEnabled = Convert.ToBoolean(variable.Value);
                }
                variable.ValueChanged += new SOLRELIO.Data.ValueChangedDelegate(OnValueChanged);
            }
        }

        void OnValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                isExternalWaterCutEnabled = Convert.ToBoolean(args.Value);
            }
        }

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // After the device check, the result is the stored flag alone, and the name argument
            // is ignored.
            if (this._Device == null)
            {               
                return false;
            }

            if (isExternalWaterCutEnabled)
            {
                return true;
            }
            return false;
        }

        #region IFeature Implementation

        /// <summary>
        /// Explicit IFeature members forward to FeatureBase, so the flag set in the read callback
        /// is what IFeature callers see.
        /// </summary>
        bool IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        event FeatureChangedDelegate IFeature.FeatureChanged
        {
            add { this.FeatureChanged += value; }
            remove { this.FeatureChanged -= value; }
        }
        #endregion
    }
}
