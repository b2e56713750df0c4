namespace SOLRELIO.HART
{
    using System;

    using SOLRELIO.Network;
    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using SOLRELIO.Data;

    /// <summary>
    /// This command is used to write the external temperature type
    /// </summary>
    public class TemperaturePollingSourceWriteCommand : HartCommand
    {
        private ClearSlots _ClearSlots;

        /// <summary>
        /// This constructor is used when we want to create the command,
        /// but we are never going to execute it (only need to access its information)
        /// </summary>
        /// <param name="logger">The logger</param>
        public TemperaturePollingSourceWriteCommand(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// This constructor is used to initialize the protected log number with a cutsom value
        /// </summary>
        /// <param name="dataSource">The device communication layer</param>
        /// <param name="tag">The details of this specific command, as configured in the configuration xml file</param>
        /// <param name="config">The application configuration, as read from the configuration xml file</param>
        /// <param name="channel">This is the channel this DevicePort is communication to, if it needs to be accessed by the Command</param>
        /// <param name="logger">The logger</param>        
        public TemperaturePollingSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger) 
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;           
            // The 55 is passed to ClearSlots as is; its meaning lies inside ClearSlots.
            _ClearSlots = new ClearSlots(55, this._HartDataSource, this._Log);
        }
        
        /// <summary>
        ///  WRITE is used to writes the given item
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The item.</param>
        /// <param name="result">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>The result StatusCode</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            StatusCode resultCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 0);
            diagnosticInfo = new DiagnosticInfo(0);
            StatusCode writeCode;

            // Digital input only enables external temperature and leaves polling slots as they
            // are; Convert.ToInt32 throws on non-numeric input.
            if (Convert.ToInt32(itemToWrite.Value) == (int)ExternalTemperatureASource.DigitalInput)
            {
                ItemResult externalTemperatureResult = null;
                this._HartDataSource.Write(context, new ItemValue { Name = "EnableUseExternalTempForCalcs", Value = 1 }, out externalTemperatureResult, out diagnosticInfo);
                result.StatusCode = externalTemperatureResult.StatusCode;
            }

            // Reset so a value matching none of the three sources leaves result at its initial
            // status and writeCode Bad.
            writeCode = StatusCode.Bad;

            // Analog and dummy input clear the source slots first; the flag is written only if
            // clearing succeeded, otherwise the clear failure is reported.
            if (Convert.ToInt32(itemToWrite.Value) == (int)ExternalTemperatureASource.AnalogInput)
            {
                writeCode = this._ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                if (StatusCode.IsGood(writeCode))
                {
                    ItemResult externalTemperatureResult = null;
                    writeCode = this._HartDataSource.Write(context, new ItemValue { Name = "EnableUseExternalTempForCalcs", Value = false }, out externalTemperatureResult, out diagnosticInfo);
                }

                result.StatusCode = writeCode;
            }

            if (Convert.ToInt32(itemToWrite.Value) == (int)ExternalTemperatureASource.DummyInput)
            {
                writeCode = this._ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                if (StatusCode.IsGood(writeCode))
                {
                    ItemResult externalTemperatureResult = null;
                    writeCode = this._HartDataSource.Write(context, new ItemValue { Name = "EnableUseExternalTempForCalcs", Value = true }, out externalTemperatureResult, out diagnosticInfo);
                }

                result.StatusCode = writeCode;
            }

            // Always returns Good; the outcome of the write is only in result.StatusCode.
            return resultCode;
        }

        /// <summary>
        /// WRITE is used for writes the given item collection
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The item.</param>
        /// <param name="resultCollection">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>The result StatusCode</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode resultCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            ItemResult result = new ItemResult();
            DiagnosticInfo info = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Each item's result is added to resultCollection; the status of the last item that
            // failed is returned, else Good, and a failed item does not stop the loop.
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                this.Write(context, itemToWrite, out result, out info);
                resultCollection.Add(result);
                if (result.StatusCode != null && StatusCode.IsError(result.StatusCode))
                    resultCode = result.StatusCode;
            }

            return resultCode;            
        }
    }
}
