/*
 * Four device-driven feature checks: gas linearisation enable combined with its license, a CEQ
 * number compared with one fixed value, a minimum transmitter software revision, and a printer
 * type other than one value. Each InitializeFeature issues a high-priority read whose callback
 * marks the feature initialized and stores the parsed item in a private field, and
 * IsFeatureEnabled answers from that field. The two gas linearisation classes get the device
 * variable and subscribe to its changes inside the read callback, so tracking begins only once the
 * read answers. The revision and printer classes do this synchronously, right after starting the
 * read.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Cheks wheather Gas Linearisation is enabled
    /// </summary>
    internal class IsGasLinearisationEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds whether gaslinearisation is enabled or not
        /// </summary>
        bool _IsGasLinearisationEnabled = false;
       
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public IsGasLinearisationEnabled(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initialize Feature
        /// </summary>
        public override void InitializeFeature()
        {
            // Without a device no read is issued and the feature is never marked initialized.
            if (this._Device == null)
            {
                _Log.Error("IsGasLinearisationEnabled :: InitializeFeature : Device is null.");
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("GasLinearizationEnable"));
            itemCollection.Add(new Item("Model700SoftwareRevision"));

            this._Device.ReadAsync(new OperationContext { Priority = OperationPriority.High }, itemCollection,
                delegate(ReadResponse readResponse)
                {
                    // Set before the response is inspected, so initialization completes even when
                    // the item is missing a value.
                    this._IsInitialized = true;
                    // A null response, collection or Value leaves the flag unchanged. Otherwise
                    // Convert.ToBoolean turns a bool, the text "True"/"False", or a number
                    // (non-zero is true) into the flag.
                    if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["GasLinearizationEnable"].Value != null)
                    {
                        _IsGasLinearisationEnabled = Convert.ToBoolean(readResponse.ResultCollection["GasLinearizationEnable"].Value);
                    }

                    // Runs after the response value is applied, so a non-null cached variable
                    // value overrides it. The change handler is only attached once the read has
                    // called back.
                    IVariable variable = this._Device.GetOrCreateVariable("GasLinearizationEnable");

                    if (variable != null)
                    {
                        if (variable.Value != null)
                        {
                            _IsGasLinearisationEnabled = Convert.ToBoolean(variable.Value);
                        }

                        variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
                    }
                });
        }

        /// <summary>
        /// For every value changed the value is updated in this varible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                _IsGasLinearisationEnabled = Convert.ToBoolean(args.Value);
            }
        }

        /// <summary>
        /// IsFeatureEnabled
        /// If GasLinearisationEnabled is true return true.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // Starts false, so a missing device or either condition being false returns false. The
            // license is asked of the device on every call, while the enable flag comes from the
            // stored field, which is false before the read completes.
            bool result = false;
            if (this._Device == null)
            {
                _Log.Error("IsGasLinearisationEnabled :: IsFeatureEnabled : Device is null.");
                return result;
            }
            // If Gas Linearization Licence is true and  GasLinearisationEnabled is true return true.
            if (this._Device.IsFeatureEnabled("IsGasLinearizationLicensed") == true && _IsGasLinearisationEnabled == true)
            {
                result = true;
            }
            return result;           
        }

        #region IFeature Implementation

        /// <summary>
        /// Explicit IFeature members forward to FeatureBase, so IFeature callers see the
        /// initialized flag set in the read callback.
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

    /// <summary>
    /// Cheks wheather Gas Linearisation ETO is enabled
    /// </summary>
    internal class IsGasLinearisationETOEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the CEQ number that tells whether gas linearisation ETO is enabled
        /// </summary>
        UInt16 _IsGasLinearizationETONumEnabled = 0;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public IsGasLinearisationETOEnabled(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initialize Feature
        /// </summary>
        public override void InitializeFeature()
        {
            // Without a device no read is issued and the feature stays uninitialized.
            if (this._Device == null)
            {
                _Log.Error("IsGasLinearisationETOEnabled :: InitializeFeature : Device is null.");
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("CEQNumber"));            
            itemCollection.Add(new Item("Model700SoftwareRevision"));

            this._Device.ReadAsync(new OperationContext { Priority = OperationPriority.High }, itemCollection,
                delegate(ReadResponse readResponse)
                {
                    this._IsInitialized = true;
                    // As in the other callbacks here, _IsInitialized is set before the response is
                    // checked.
                    if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["CEQNumber"].Value != null)
                    {
                        // A failed parse sets the field to 0, logs an error and returns from the
                        // callback. In that case the variable below is neither read nor
                        // subscribed.
                        if (!UInt16.TryParse(readResponse.ResultCollection["CEQNumber"].Value.ToString(), out _IsGasLinearizationETONumEnabled))
                        {
                            _Log.Error("IsGasLinearisationETOEnabled :: InitializeFeature : Failed to convert the type.");
                            return;
                        }
                    }

                    // Reached after a successful parse or when the response had no value. The
                    // variable's cached value then overrides the response.
                    IVariable variable = this._Device.GetOrCreateVariable("CEQNumber");

                    if (variable != null)
                    {
                        if (variable.Value != null)
                        {
                            // The TryParse result is not checked here. A non-numeric value still
                            // resets the field to 0 through the out argument.
                            UInt16.TryParse(variable.Value.ToString(), out _IsGasLinearizationETONumEnabled);
                        }

                        variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
                    }
                });

        }

        /// <summary>
        /// For every value changed the value is updated in this varible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A non-numeric or out-of-range value resets the stored number to 0, which makes
            // IsFeatureEnabled return false.
            if (args != null && args.Value != null)
            {
                UInt16.TryParse(args.Value.ToString(), out _IsGasLinearizationETONumEnabled);                
            }
        }

        /// <summary>
        /// IsFeatureEnabled
        /// If GasLinearisationEnabled is true return true.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // Only an exact match with the fixed number enables the feature. The name argument is
            // ignored, and before the read completes the stored 0 gives false.
            bool result = false;
            if (this._Device == null)
            {
                _Log.Error("IsGasLinearisationETOEnabled :: IsFeatureEnabled : Device is null.");
                return result;
            }
            // If GasLinearizationETO is true return true.
            if (_IsGasLinearizationETONumEnabled == 25733)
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
    /// Checks whether the transmitter software revision is 166 or higher
    /// </summary>
    internal class TransSoftwareRevision : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Parsed Model700SoftwareRevision. It is 0 until a value arrives or after a failed parse,
        /// and 0 makes the revision check false.
        /// </summary>
        UInt16 _SoftwareRevision = 0;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public TransSoftwareRevision(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initialize Feature
        /// </summary>
        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                _Log.Error("IsHigherSoftwareRevision :: InitializeFeature : Device is null.");
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("Model700SoftwareRevision"));

            // Reada Async to get Software Revision
            this._Device.ReadAsync(new OperationContext { Priority = OperationPriority.High }, itemCollection,
                delegate(ReadResponse readResponse)
                {
                    // Marks the feature initialized whether or not a revision was returned.
                    this._IsInitialized = true;
                    if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["Model700SoftwareRevision"].Value != null)
                    {
                        // A null response or Value keeps the previous revision. A failed parse
                        // sets it to 0 because TryParse clears its out argument.
                        UInt16.TryParse(readResponse.ResultCollection["Model700SoftwareRevision"].Value.ToString(),
                            out _SoftwareRevision);
                    }
                });

            // Read and subscribed right after starting the read rather than inside its callback,
            // so change tracking does not wait for the read.
            IVariable variable = this._Device.GetOrCreateVariable("Model700SoftwareRevision");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    UInt16.TryParse(variable.Value.ToString(), out _SoftwareRevision);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        /// <summary>
        /// For every value changed the value is updated in this varible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Each notification reparses the revision, and a value above 65535 or non-numeric text
            // stores 0.
            if (args != null && args.Value != null)
            {
                UInt16.TryParse(args.Value.ToString(), out _SoftwareRevision);
            }
        }

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // No device check is made, and the answer depends only on the stored revision. For
            // example, 165 gives false and 166 gives true.
            bool result = false;
            // If Software Revision is >= 166 then return true.
            if (_SoftwareRevision >= 166)
            {
                result = true;
            }
            else
            {
                result = false;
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
    /// IsPrinterTypeNotNone
    /// </summary>
    internal class IsPrinterTypeNotNone : FeatureBase, IFeature
    {
        /// <summary>
        /// log object
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Parsed PrinterType. Its starting value 0 differs from 6, so the feature reports enabled
        /// before any value is read, and a failed parse, which stores 0, also reports enabled.
        /// </summary>
        UInt16 _PrinterType = 0;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public IsPrinterTypeNotNone(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        { }

        /// <summary>
        /// Initialize Feature
        /// </summary>
        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                _Log.Error("IsPrinterTypeNotNone :: InitializeFeature : Device is null.");
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("PrinterType"));
            this._Device.ReadAsync(new OperationContext { Priority = OperationPriority.High }, itemCollection,
               delegate(ReadResponse readResponse)
               {
                   // Marks the feature initialized whatever the response holds.
                   this._IsInitialized = true;
                   if (readResponse != null && readResponse.ResultCollection != null)
                   {
                       // Only a non-null PrinterType Value updates the field, and a null Value
                       // keeps the previous type.
                       if (readResponse.ResultCollection["PrinterType"].Value != null)
                       {
                           UInt16.TryParse(readResponse.ResultCollection["PrinterType"].Value.ToString(),
                               out _PrinterType);
                       }
                   }
               });

            // The cached value is parsed at once, and later changes keep the field current through
            // OnValueChanged.
            IVariable variable = this._Device.GetOrCreateVariable("PrinterType");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    UInt16.TryParse(variable.Value.ToString(), out _PrinterType);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }

        /// <summary>
        /// For every value changed the value is updated in this varible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A non-numeric or out-of-range value stores 0, which IsFeatureEnabled treats as a
            // printer being present.
            if (args != null && args.Value != null)
            {
                UInt16.TryParse(args.Value.ToString(), out _PrinterType);
            }
        }

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // A missing device returns false, even though the starting printer type of 0 would
            // otherwise give true.
            bool result = false;
            if (this._Device == null)
            {
                _Log.Error("IsPrinterTypeNotNone :: IsFeatureEnabled : Device is null.");
                return result;
            }
            // If printer type is not NONE(6) then return true.
            if (_PrinterType != 6)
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
}
