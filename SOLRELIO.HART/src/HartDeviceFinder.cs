/*
 * Scans a set of HART polling addresses for a responding device and records what it finds. Find
 * loads a data source type named by the registry's channel definition for CONNECTION_TYPE,
 * initializes it, runs Run to completion and then disconnects it. Run reads the identification
 * items from each address in turn and builds a HartDeviceIdentity for any address answering with a
 * DeviceTypeCode; without DEVICE_TAG it adds the first such device and stops, with DEVICE_TAG it
 * keeps scanning until a device's tag matches. Initialize turns ADDRESS_SET into the address list
 * and sets a time budget of 5600 ms per address, which Run lowers as it goes.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Core;


namespace SOLRELIO.HART
{
    /// <summary>
    /// Hart Device finder for ROC and non-ROC spec devices
    /// </summary>
    public class HartDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        #region Member Variables
        
        // hart frame data source (ref)
        private IChannel _Channel = null;

        /// <summary>
        /// The HART data source used for every read in the scan; Find replaces it with a freshly
        /// created one, and GetCurrentPollAddress reads its Address.
        /// </summary>
        protected IHartDataSource _DataSource = null;

        // device list for checking (0-15, 0-63)
        private List<int> _DeviceAddressList = new List<int>();

        // calculated poll interval
        protected int _SingleDevicePollTimeOut = 0;
        
        const float _SINGLERETRYTIME = 2.8f;


        // Give back the data source to connect in case of Connect
        public SOLRELIO.Network.IDataSource DataSource
        {
            get { return _DataSource; }
        }
                
        #endregion

        #region Constructor


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="solrelioApplication"></param>
        /// <param name="logger"></param>
        public HartDeviceFinder(IDPIApplication solrelioApplication, ILogger logger)
            : base(solrelioApplication, logger)
        {
        }

        /// <summary>
        /// Returns the base TimeRemaining budget in milliseconds, which Initialize sets and Run and
        /// Find lower.
        /// </summary>
        public int GetTimeRemaining()
        {
            return TimeRemaining;
        }


        /// <summary>
        /// Construtor, deviceDataSource usually given as null.
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="connectionParameters"></param>
        /// <param name="solrelioApplication"></param>
        /// <param name="logger"></param>
        public HartDeviceFinder(IDataSource dataSource, NamedProperties connectionParameters, IDPIApplication solrelioApplication,
                                    ILogger logger)
            : base(solrelioApplication, logger)
        {
            Guard.ArgumentNotNull(dataSource, "deviceDataSource");
            Guard.ArgumentNotNull(connectionParameters, "connectionParameters");

            // BAUDRATE, STOP_BITS and CONNECTION_TYPE are read by indexer in Initialize, so all
            // four keys are required here before Initialize runs.
            Guard.ExpectedKeysPresentInDictionary(connectionParameters,
                                                 "connectionParameters",
                                                 "ADDRESS_SET",
                                                 "BAUDRATE",
                                                 "STOP_BITS",
                                                 "CONNECTION_TYPE");



            this._DataSource = dataSource as IHartDataSource;
            
            // The channel is taken from the concrete HartDataSource, so the given data source must
            // be that class and not only implement IHartDataSource.
            HartDataSource hartDataSource = _DataSource as HartDataSource;

            this._Channel = hartDataSource.Channel;

            // assign connection properties
            this.ConnectionProperties = connectionParameters;



            // step3. transfer parameter 
            Initialize();
        }


        /// <summary>
        /// Param Initialization
        /// </summary>
        protected virtual void Initialize()
        {
            string addrSetString = null;  // 1-15
         
            this.ConnectionProperties.TryGetValue("ADDRESS_SET", out addrSetString);
            
            this._DeviceAddressList = ParseAddressList(Convert.ToString(addrSetString));
                        
            int baudrate = Convert.ToInt32(this.ConnectionProperties["BAUDRATE"]);

            int stopBits =  Convert.ToInt32(this.ConnectionProperties["STOP_BITS"]);


            // calculate average time per one hart command
        
            int dataBits = 8;

            // Bits per character: one start bit, eight data bits and the configured stop bits,
            // plus the parity bit added next; with one stop bit this totals 11.
            int bitCount = (1 + dataBits + stopBits);
            
            bitCount++; // parity bit
            
            // Seconds per character; at 1200 baud with 11 bits this is 11 / 1200, about 0.00917 s.
            float oneCharTime = (float)bitCount / (float)baudrate;



            int rtuTimeout = 1000;

            string connectionType = this.ConnectionProperties["CONNECTION_TYPE"];

            // For connection types containing serial.bel202 the timeout is the delta times 257
            // character times: at 1200 baud the delta is 1 and the result is (int)(1000 × 257 ×
            // 0.00917), about 2355 ms.
            if (connectionType.Contains("serial.bel202"))
            {
                // GetRtuTimeOutDelta (baudrate) : multi-module delay
                rtuTimeout = (int)(1000 * ((GetRtuTimeOutDelta(baudrate) * (oneCharTime + oneCharTime * 256f)))); // MSECOND
            }
            else
            {
                // Otherwise one character time plus one second: at 1200 baud with 11 bits this
                // gives (int)(1000 × 1.00917) = 1009 ms.
                rtuTimeout = (int)(1000 *(oneCharTime + 1));
            }

            // Fixed per-address budget in milliseconds, set regardless of the rtuTimeout computed
            // above.
            this._SingleDevicePollTimeOut = 5600;

           
            // Total scan budget: for example 16 addresses give 16 × 5600 = 89600 ms, and Run
            // subtracts 5600 for each address it finishes.
            base.TimeRemaining = this._DeviceAddressList.Count * this._SingleDevicePollTimeOut;
        }

        private int GetRtuTimeOutDelta(int baudrate)
        {
            Guard.ArgumentNotNull(baudrate, "baudrate");

            // Integer division: 9600 baud gives 8, 1200 gives 1, and any rate below 1200 gives 0,
            // which makes the serial.bel202 timeout zero.
            int timeout = baudrate/1200;

            return timeout;
        }



        protected void ReduceTimeRemaining(int amount)
        {
            // Clamped at zero so the reported remaining time never goes negative.
            TimeRemaining -= amount;

            if (TimeRemaining < 0)
                TimeRemaining = 0;
        }



        /// <summary>
        /// Search device list
        /// </summary>
        protected virtual void Run()
        {

            // Returns without touching _IsInProgress when no properties have been set by a
            // constructor or Initialize.
            if (ConnectionProperties == null)
            {
                return;
            }

            try
            {
                string maxTimeOutString = null;  // in seconds

                // Default of 10 seconds, replaced by MAX_TIMEOUT when present; Convert.ToInt32
                // throws on a non-numeric value, which ends the scan through the catch below.
                int maxTime = 10;

                if (ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
                {
                    ConnectionProperties.TryGetValue("MAX_TIMEOUT", out maxTimeOutString);

                    maxTime = Convert.ToInt32(maxTimeOutString);
                }


                // Set before the loop so callers polling IsInProgress wait for the scan; it is
                // cleared after the catch, so a scan ended by an exception also reports done.
                _IsInProgress = true;


                // step2. Start finding address
                
                IEnumerator<int> enumerator = this._DeviceAddressList.GetEnumerator();


                // reusable items
                ItemCollection itemsToRead = new ItemCollection();

               // item list to read
                itemsToRead.AddItems(new string[] { "ManufacturerIDCode", "TransmitterSoftwareRevision", "DeviceTypeCode", "DeviceID" });



                // scan all possible address
                while (!IsStop && enumerator.MoveNext())
                {

                    // create data source
                    _DataSource.Identity = new DeviceIdentity();
                    // Each address gets a fresh DeviceIdentity, and both the identity and the data
                    // source's Address are set to the current polling address before the reads.
                    _DataSource.Identity.Address = enumerator.Current;
                    _DataSource.Address = enumerator.Current;


                    // write just in case
                    _CurrentPollDevice = enumerator.Current.ToString();

                    // One context with NumberOfRetry 1 is shared by both reads at this address.
                    OperationContext operationContext = new OperationContext();
                    operationContext.NumberOfRetry = 1;


                    
                    // 1. Read identity
                    ItemValueResultCollection results = null;
                    DiagnosticInfoCollection diagnostic = null;

                    // read trancation
                    StatusCode statusCode = _DataSource.Read(operationContext,
                                                            itemsToRead,
                                                            out results,
                                                            out diagnostic);
                    
                    // diagnoseis
                    if (!StatusCode.IsGood(statusCode) || results == null)
                    {
                        // An address that fails the read or returns no results uses up its full
                        // share of the budget, and the scan moves to the next address.
                        ReduceTimeRemaining(this._SingleDevicePollTimeOut);
                        continue;
                    }

                    // no valid value
                    if (!results.HasValidValue("DeviceTypeCode"))
                    {
                        // A response without a valid DeviceTypeCode is treated as no device at
                        // this address.
                        ReduceTimeRemaining(this._SingleDevicePollTimeOut);
                        continue;
                    }


                    // if valid value
                    if (StatusCode.IsGood(statusCode) && results != null && results.Count > 0)
                    {

                        // create new device identity
                        HartDeviceIdentity hartDeviceIdentity = new HartDeviceIdentity(this.ConnectionProperties);
                        
                        // The four identification values go through Convert.ToInt32, so a value
                        // that cannot convert throws and ends the whole scan through the catch
                        // below.
                        hartDeviceIdentity.DeviceTypeCode = Convert.ToInt32(results["DeviceTypeCode"].Value);
                        
                        hartDeviceIdentity.VendorCode     = Convert.ToInt32(results["ManufacturerIDCode"].Value);

                        hartDeviceIdentity.SoftwareRevision   = Convert.ToInt32(results["TransmitterSoftwareRevision"].Value);
                        hartDeviceIdentity.HartDeviceID   = Convert.ToInt32(results["DeviceID"].Value);

                        hartDeviceIdentity.Address        = enumerator.Current;

                        // The data source's identity is replaced with the full HART identity
                        // before the DeviceTag read.
                        _DataSource.Identity = hartDeviceIdentity;
                        


                            
                        // get description from DeviceTypeCode
                        DeviceInformationDefinition deviceInformationDefinition = 
                                this.SOLRELIOApplication.DeviceRegistry.GetDeviceInformation(hartDeviceIdentity.DeviceTypeCode.ToString());


                        // DeviceModel
                        if (deviceInformationDefinition != null && 
                            !string.IsNullOrEmpty(deviceInformationDefinition.Name))
                        {
                            // DeviceModel is set only when the registry knows this device type
                            // code and gives a non-empty name.
                            hartDeviceIdentity.DeviceModel = deviceInformationDefinition.Name ;
                        }
                        
                       

                        // read device tag 
                        Item deviceTagItem = new Item("DeviceTag");


                        ItemValueResult result = null;
                        DiagnosticInfo diagnosticInfo = null;

                        // read trancation
                        statusCode = _DataSource.Read(operationContext,
                                                                deviceTagItem,
                                                                out result,
                                                                out diagnosticInfo);

                        // The tag is optional: a failed or empty read leaves DeviceTag unset here
                        // and the device is still usable without a tag filter.
                        if (StatusCode.IsGood(statusCode) && result != null && result.Value != null)
                            hartDeviceIdentity.DeviceTag = result.Value.ToString().Trim();


                        // now we return ths first scan result only
                        if (ConnectionProperties.ContainsKey("DEVICE_TAG"))
                        {
                            // Both tags are trimmed and compared in upper case, so a configured "
                            // tag1 " matches a device tag "TAG1".
                            string tagName = ConnectionProperties.GetFailSafeString("DEVICE_TAG").Trim();
                            
                            if (tagName.ToUpper() == hartDeviceIdentity.DeviceTag.ToUpper())
                            {
                                // On a match the scan stops and only this device is added;
                                // non-matching devices are never added, and scanning continues
                                // with the next address.
                                IsStop = true;

                                AddDeviceList(hartDeviceIdentity);

                                break;
                            }
                        }
                        else
                        {
                            // Without a tag filter the first answering device is added and IsStop
                            // ends the loop at its next check.
                            AddDeviceList(hartDeviceIdentity);

                            IsStop = true;
                        }

                        // Reached for non-matching tags and for the untagged case; the match case
                        // leaves by break before this.
                        ReduceTimeRemaining(this._SingleDevicePollTimeOut);
                         
                    }

                }

            }
            catch (Exception)
            {
            }


            _IsInProgress = false;

        }


        /// <summary>
        ///  Initialize Parameters
        /// </summary>
        /// <param name="connectionProperties"></param>
        new public void Initialize(NamedProperties connectionProperties)
        {
            // Hides the base method: the base stores the properties, then the parameterless
            // Initialize rebuilds the address list and time budget from them.
            base.Initialize(connectionProperties);

            Initialize();
        }


        /// <summary>
        /// Searches for HART devices
        /// </summary>
        public virtual void Find()
        {
            // step1. create data data
            // add source is needed now
            try
            {
                // The channel definition for this CONNECTION_TYPE names the data source type and
                // configuration path used for scanning.
                string connectionType = this.ConnectionProperties.GetValueAsString("CONNECTION_TYPE");

                ChannelDefinition channelDefinition = this.SOLRELIOApplication.DeviceRegistry.GetChannelDefinition(connectionType);


                // load data
                if (channelDefinition != null)
                {
                    Type type = (Type)this.SOLRELIOApplication.TypeLoader.LoadType(channelDefinition.DeviceFinderDataSourceType);

                    if (type != null)
                    {
                        // The loaded type needs a (NamedProperties, IDPIApplication, ILogger)
                        // constructor; the instance then gets the properties and configuration
                        // path before Initialize.
                        _DataSource = Activator.CreateInstance(type, this.ConnectionProperties, this.SOLRELIOApplication, _Log) as IHartDataSource;

                        HartDataSource hartDataSource = _DataSource as HartDataSource;

                        hartDataSource.ConnectionProperties = this.ConnectionProperties;

                        this._DataSource = hartDataSource;
                                                    
                        hartDataSource.ConfigurationPath = channelDefinition.DeviceFinderDataSourceConfigurationPath;

                        hartDataSource.Initialize();
                        
                    }
                }

                _IsInProgress = true;
            }
            catch (Exception)
            {
                // If creating the data source throws, the flag is cleared here, but Run below is
                // still called and sets it again when properties exist.
                _IsInProgress = false;
            }


            // Polling fiding

            try
            {  
                // Run blocks until the scan ends, so Find returns only after scanning, with
                // TimeRemaining then forced to 0.
                Run();

                TimeRemaining = 0;
            }
            catch (Exception)
            {
            }



            // step3.  Close connection
            try
            {
                // The scanning data source is disconnected after each scan whether or not a device
                // was found; an exception from Disconnect is ignored.
                _DataSource.Disconnect();
                
            }
            catch (Exception)
            {
            }


        }





        /// <summary>
        /// Gets the cuurent poll word
        /// </summary>
        /// <returns></returns>
        public int GetCurrentPollAddress()
        {
            // Returns 0 when no data source exists yet, which is also a valid polling address.
            return (_DataSource != null) ? _DataSource.Address : 0;
        }

        #endregion


        #region IDeviceFinder Members

        /// <summary>
        /// Explicit interface members forward to the base class, so both views share one property
        /// set.
        /// </summary>
        NamedProperties IDeviceFinder.ConnectionProperties
        {
            get
            {
                return base.ConnectionProperties;
            }
            set
            {
                base.ConnectionProperties = value;
            }
        }

        DiagnosticInfoCollection IDeviceFinder.GetErrors()
        {
            return base.GetErrors();
        }
        
        #endregion
        
    }
}
