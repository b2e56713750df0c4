/*
 * Tracks the device's EnhancedDensityMode value as a 16-bit number and answers yes/no queries that
 * each compare it to one fixed code. InitializeFeature starts a high-priority read of that item.
 * In the same call it parses the device variable's current value and subscribes to its changes.
 * The read callback, the cached-value parse and the change handler all write the single _CMValue
 * field. IsFeatureEnabled only reads that field, so its answers reflect whichever of those three
 * writers ran last.
 */
using System;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Data;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Derived Variable Feature
    /// </summary>
    internal class DerivedVariablesFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Last parsed EnhancedDensityMode value. It is 0 until a value arrives, and also 0 after
        /// any failed parse because UInt16.TryParse clears its out argument on failure. In both
        /// cases no query name matches.
        /// </summary>
        private UInt16 _CMValue = 0;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public DerivedVariablesFeature(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initializes variables requried for the featue 
        /// </summary>
        public override void InitializeFeature()
        {
            // Without a device nothing is read or subscribed, and the feature is never marked
            // initialized.
            if (this._Device == null)
                return;
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("EnhancedDensityMode"));            
            // Reada Async to get EnhancedDensityMode status.
            this._Device.ReadAsync(new OperationContext { Priority = OperationPriority.High }, itemCollection,
                delegate(ReadResponse readResponse)
                {
                    // Set before the response is checked, so the feature counts as initialized
                    // even when the read returned nothing usable.
                    this._IsInitialized = true;
                    // Only a null response, result collection or Value skips parsing. The value
                    // goes through ToString, so a numeric 3 and the text "3" both store 3.
                    if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                    {
                        if (!UInt16.TryParse(readResponse.ResultCollection["EnhancedDensityMode"].Value.ToString(), out _CMValue))
                            _Log.Error("DerivedVariablesFeature :: InitializeFeature : Failed to parse the  Derived Variable response value");
                    }
                });

            // Seeds _CMValue from the variable's cached value without waiting for the read above.
            // Whichever of this parse and the read callback runs later decides the stored value.
            IVariable oCMValueContainer = this._Device.GetOrCreateVariable("EnhancedDensityMode");

            if (oCMValueContainer != null)
            {
                if (oCMValueContainer.Value != null)
                {
                    if(!UInt16.TryParse(oCMValueContainer.Value.ToString(),out _CMValue))
                        _Log.Error("DerivedVariablesFeature :: InitializeFeature : Failed to parse the Derived Variable response value");
                }
                // Keeps _CMValue current after initialization. A handler is added each time
                // InitializeFeature runs with a device.
                oCMValueContainer.ValueChanged += new ValueChangedDelegate(cmValueContainer_ValueChanged);
            }
        }

        /// <summary>
        /// Reparses every change notification into _CMValue. A value that is not a whole number
        /// from 0 to 65535, such as "-1", logs an error and leaves the field at 0.
        /// </summary>
        void cmValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                if (!UInt16.TryParse(args.Value.ToString(), out _CMValue))
                    _Log.Error("DerivedVariablesFeature :: InitializeFeature : Failed to parse the Derived Variable response value");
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
                _Log.Error("DerivedVariablesFeature :: IsFeatureEnabled() : Verification value is Null");
                return false;
            }

            // Each recognised name maps to one code from 1 to 8 and is true only when _CMValue
            // equals that code. For example, with _CMValue 2 only "IsCMValSpecificGravity" returns
            // true and the other seven names return false. Names are compared case-sensitively.
            switch (name)
            {                
                case "IsCMValDensityAtRef":
                    if (_CMValue == 1)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValSpecificGravity":
                    if (_CMValue == 2)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValMassConcDens":
                    if (_CMValue == 3)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValMassConcenSG":
                    if (_CMValue == 4)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValVolConDens":
                    if (_CMValue == 5)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValVolConSG":
                    if (_CMValue == 6)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValConcDens":
                    if (_CMValue == 7)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case "IsCMValConcSG":
                    if (_CMValue == 8)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                // Unknown names, including null, fall through to false whatever _CMValue holds.
                default:
                    result = false;
                    break;
            }            
            return result;
        }

        #region IFeature Implementation

        /// <summary>
        /// Explicit IFeature members forward to FeatureBase, so IFeature callers see the same
        /// initialized flag and event subscribers as the base class.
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
