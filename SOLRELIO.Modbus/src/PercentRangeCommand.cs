/*
 * Converts between raw Modbus integers and a percent-style scale set by an item's Minimum, Maximum
 * and ScalingFactor. The read command takes the value its base class decodes and maps it from the
 * Minimum to Maximum range onto zero to ScalingFactor. The write command applies the inverse
 * mapping to the incoming value and then passes it to its base class. Both conversions run only
 * when Minimum is non-negative and Maximum is positive; otherwise values pass through unchanged.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Class represents a percent range read command
    /// </summary>
    public class PercentRangeReadCommand : CompositeIntegerReadCommand
    {
        #region Constructors
        /// <summary>Constructor
        /// 
        /// </summary>
        /// <param name="dataSource"> modbus data source</param>
        /// <param name="logger"> data logger</param>
        public PercentRangeReadCommand(IModbusDataSource dataSource, ILogger logger):
            base(dataSource, logger)
        {
        }

        #endregion 

        #region IModbusCommand Members
        
        /// <summary>
        /// convert to intger value
        /// </summary>
        /// <param name="compositeIntDataItemDef"> composite integer command definition</param>
        /// <returns></returns>
        protected override ItemValueResult GetItemValueResult(CompositeIntegerCommandDefinition compositeIntDataItemDef)
        {
            // The base class decodes the raw integer, and everything below only adjusts Value on
            // the result it returns.
            ItemValueResult itemValueRes = base.GetItemValueResult(compositeIntDataItemDef);

            // A null Value skips all clamping and scaling and is returned untouched.
            if(((compositeIntDataItemDef.Minimum >= 0) && (compositeIntDataItemDef.Maximum > 0)) && (itemValueRes.Value != null))
            {
                // Only the upper bound is clamped: a raw 1200 with Maximum 1000 becomes 1000,
                // while a value below Minimum is left as it is.
                if(Convert.ToInt32(itemValueRes.Value) > compositeIntDataItemDef.Maximum)
                {                                       
                    itemValueRes.Value = compositeIntDataItemDef.Maximum;
                }
                
                // Without a DataType, the clamped raw value is returned unscaled.
                if(!string.IsNullOrEmpty(compositeIntDataItemDef.DataType))
                {
                    // ParameterType only selects the result type: when it is set the result is a
                    // double, and when it is empty the result is an Int16.
                    if(!string.IsNullOrEmpty(compositeIntDataItemDef.ParameterType))
                    {   
                        // Example: raw 750, Minimum 0, Maximum 1000 and ScalingFactor 100 give 750
                        // / 1000 * 100 = 75.0.
                        itemValueRes.Value = 
                            Convert.ToDouble((Convert.ToSingle(itemValueRes.Value)- compositeIntDataItemDef.Minimum) / 
                            Convert.ToSingle((compositeIntDataItemDef.Maximum - compositeIntDataItemDef.Minimum))* 
                            Convert.ToDouble(compositeIntDataItemDef.ScalingFactor));
                    }
                    else
                    {
                        // Convert.ToInt16 rounds to the nearest integer, so raw 333 with range 0
                        // to 1000 and factor 100 gives 33.3, which becomes 33; outside the Int16
                        // range it throws OverflowException.
                        itemValueRes.Value = 
                            Convert.ToInt16((Convert.ToSingle(itemValueRes.Value)- compositeIntDataItemDef.Minimum) / 
                            Convert.ToSingle((compositeIntDataItemDef.Maximum - compositeIntDataItemDef.Minimum))* 
                            Convert.ToDouble(compositeIntDataItemDef.ScalingFactor));
                    }
                }
            }
            return itemValueRes;
        }
        #endregion
    }
   
    /// <summary>
    /// Class represents a percent range write command
    /// </summary>
    public class PercentRangeWriteCommand : CompositeIntegerWriteCommand
    {
        #region Constructors
        public PercentRangeWriteCommand(IModbusDataSource dataSource, ILogger logger):
            base(dataSource, logger)
        {
            _Log = logger;
            _DataSource = dataSource;
        }

        #endregion 

        #region IModbusCommand Members

        /// <summary>
        /// Performs the write operation so that it writes the appropriate percent value.
        /// </summary>
        /// <param name="context"> operational context </param>
        /// <param name="itemToWrite"> item value</param>
        /// <param name="result"> item result </param>
        /// <param name="diagnosticInfo"> diagnostic information</param>
        /// <returns>Status Code</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite,
            out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // The method returns Bad unless the base write runs and reports otherwise.
            var isSuccess = StatusCode.Bad;
            result = null;
            diagnosticInfo = null;
            try
            {
                // If this lookup throws a ConfigurationException, the catch below logs it and the
                // method returns Bad, with result and diagnosticInfo left null.
                var commDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name);

                if (itemToWrite.Value != null)
                {
                    // convert the value to percentage
                    var valueToWrite = itemToWrite.Value;
                    // Inverse of the read scaling: 75 with range 0 to 1000 and factor 100
                    // gives 750.
                    if ((commDef.Minimum >= 0) && (commDef.Maximum > 0))
                    {
                        // The scaled number, always a double, replaces Value on the caller's own
                        // itemToWrite object before the base write sees it.
                        itemToWrite.Value = Convert.ToDouble(Convert.ToSingle(valueToWrite) * Convert.ToSingle((commDef.Maximum - commDef.Minimum)) /
                            Convert.ToDouble(commDef.ScalingFactor) + commDef.Minimum);
                    }

                    // result and diagnosticInfo come from the base write only on this path; on
                    // every other path they stay null.
                    isSuccess = base.Write(context, itemToWrite, out result, out diagnosticInfo);
                }
                else
                {
                    _Log.Error(string.Format("PercentRangeWriteCommand::Write: Value for the item {0} is Null", itemToWrite.Name));
                }
            }
            catch (ConfigurationException ex)
            {
                _Log.Exception("Configuration Exception in Write:PercentRangeWriteCommand", ex);
            }
            return isSuccess;
        }


        #endregion
    }
}
