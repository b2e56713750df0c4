namespace SOLRELIO.DTM5700
{
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.DTM;
    using SOLRELIO.HARTDTM;
    using SOLRELIO.Util;

    /// <summary>
    /// This class manages a single HART 5700 DTM instance.
    /// This class is called when the device validation is performed and the class is used to read the
    /// Device Identity information.
    /// To implement custom Parameterize View and other initialization function the 
    /// virtual methods declared in the base class DTMApplication has to be overriden.
    /// </summary>
    public class DTM5700Application : HartDTMApplication
    {
        /// <summary>
        /// Constructor to create DTM Application class
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="packageInfo">Package Information</param>
        public DTM5700Application(ILogger logger, AssemblyPackageInformation packageInfo)
            : base(logger, packageInfo)
        {
            _Log = logger;
        }

        /// <summary>
        /// Validates whether the device attached with client is supported by the DTM.
        /// This method is called only from HandleInitialization and based on the return value Initialization
        /// of the DTM will be completed. This method will be called only if the DTM is launched through CMD or
        /// if the method SetApplicationData is sucessfully invoked.
        /// </summary>
        /// <returns>Device Validation Callback Result</returns>
        public override DeviceValidationCallBackResult ValidateDevice()
        {
            // A null result reaches the caller when the device definition or identity is missing;
            // no validation status is produced in that case.
            DeviceValidationCallBackResult result = null;
            DTM5700DeviceFinder _DTM5700DeviceFinder = new DTM5700DeviceFinder(Device, _Log);
            DeviceIdentity deviceIdentity = _DTM5700DeviceFinder.Find();
            DeviceValidationResult revalidationResult = DeviceValidationResult.InvalidDevice;
            int minimumTransmitterRevision = -1;
            int maximumTransmitterRevision = -1;

            // Identity is null when the device is null or its read returned a bad status.
            if (_DeviceDefinition == null || deviceIdentity == null)
            {
                return result;
            }

            // Revisions above 13 need the V1 configuration, so it is loaded before comparing;
            // revisions 13 and below keep the configuration already loaded.
            if (deviceIdentity.SoftwareRevision > 13)
            {
                LoadConfigurations(deviceIdentity.SoftwareRevision);
            }
            short deviceTypeCode = -1;

            // If the type code cannot be parsed, deviceTypeCode stays -1, and -1 & 0xFF is 255, so
            // only a device reporting 255 would match.
            if (_DeviceDefinition.DeviceTypeCode != null)
            {
                short.TryParse(_DeviceDefinition.DeviceTypeCode.ToString(), out deviceTypeCode);
            }

            // Only the low byte of the defined type code is compared, e.g. a defined code of
            // 0x1234 matches a device type code of 0x34.
            if (_DeviceDefinition.VendorCode == deviceIdentity.VendorCode.ToString() &&
                (deviceTypeCode & 0xFF) == deviceIdentity.DeviceTypeCode)
            {
                revalidationResult = DeviceValidationResult.ValidDevice;
                minimumTransmitterRevision = _DeviceDefinition.MinVersion;
                maximumTransmitterRevision = _DeviceDefinition.MaxVersion;
            }

            if (revalidationResult == DeviceValidationResult.ValidDevice)
            {
                // Both bounds are inclusive: with MinVersion 10 and MaxVersion 20, revisions 10
                // through 20 are plain valid.
                if (minimumTransmitterRevision <= deviceIdentity.SoftwareRevision &&
                    maximumTransmitterRevision >= deviceIdentity.SoftwareRevision)
                {
                    revalidationResult = DeviceValidationResult.ValidDevice;
                    _Log.Debug("DTM5700Application :: deviceValidationResult : Valid Device");
                }
                else if (minimumTransmitterRevision > deviceIdentity.SoftwareRevision)
                {
                    revalidationResult = DeviceValidationResult.ValidDeviceWithOlderTransmitterRevision;
                    _Log.Debug("DTM5700Application :: deviceValidationResult : Valid Device With Older TransmitterRevision");
                }
                else if (maximumTransmitterRevision < deviceIdentity.SoftwareRevision)
                {
                    revalidationResult = DeviceValidationResult.ValidDeviceWithNoSoftwareLock;
                    _Log.Error("DTM5700Application :: deviceValidationResult : InvalidTransmitterRevision");

                }
            }
            else
            {
                revalidationResult = DeviceValidationResult.InvalidDevice;
                _Log.Debug("DTM5700Application :: Result : Invalid Device");
            }

            result = new DeviceValidationCallBackResult(deviceIdentity, revalidationResult);
            return result;
        }

        /// <summary>
        /// Loads the device configuration path for Fine Tune Device configuration.
        /// </summary>
        /// <param name="revision">Device revision</param>
        protected void LoadConfigurations(int revision)
        {
            // The path is assigned to the device before the null check on _Device is evaluated, so
            // a null _Device throws here rather than taking the fallback path.
            string configPath = _Device.FDADeviceConfigurationPath = _Device != null &&
                revision > 13 ? _DeviceDefinition.ClientDeviceDefinition.ConfigurationPath.Replace("V0", "V1") :
                _DeviceDefinition.ClientDeviceDefinition.ConfigurationPath;

            // An empty path skips loading but still lets the data source be reconfigured below.
            if (!string.IsNullOrEmpty(configPath))
            {
                _Device.FDADeviceConfiguration.Load(configPath);
            }

            // Without a data source definition, the data source keeps its old path and is not
            // reinitialized.
            if (_HartDataSource == null || _HartDataSource.DataSourceDefinition == null)
            {
                _Log.Error("DTM5700Application :: LoadConfigurations : _HartDataSource or DataSourceDefinition is Null");
                return;
            }

            // The same V0 to V1 rule as the device path keeps the data source on the same revision
            // set.
            _HartDataSource.ConfigurationPath = revision > 13 ? _HartDataSource.DataSourceDefinition.ConfigurationPath.Replace("V0", "V1") : _HartDataSource.DataSourceDefinition.ConfigurationPath;
            // The data source is reinitialized on the channel so it picks up the new configuration
            // path.
            _HartDataSource.Initialize(_Channel);
        }
    }
}
