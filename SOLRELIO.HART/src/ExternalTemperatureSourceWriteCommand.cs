/*
 * Commands that manage four polled-variable slots on a HART device: PolledVariableCode1,
 * PolledVariableCode2, DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4. ClearSlots is the
 * shared helper. It reads all four slots through the data source and writes 251 into any slot
 * whose code equals its SourceValue. The write commands set that SourceValue, either to a fixed 55
 * or to a code from their reply tag, and clear matching slots before doing their own writes, so a
 * code is taken out of the slots that hold it before being placed again. PollingVariables is a
 * read-only snapshot of the same slots that answers whether, and where, a given code is assigned.
 * Each batch Write loops through its own single-item Write.
 */
using System;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;


namespace SOLRELIO.HART
{
    public class ExternalTemperatureSourceWriteCommand : HartCommand
    {
        #region members

        /// <summary>
        /// Helper fixed to clear slots holding code 55. It is built only in the full constructor,
        /// so after the logger-only constructor it is null.
        /// </summary>
        private ClearSlots _ClearSlots;

        #endregion

        #region ctor

        public ExternalTemperatureSourceWriteCommand(ILogger logger) : base(logger)
        {
        }

        public ExternalTemperatureSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag,
		                                       HartConfiguration config, IChannel channel, ILogger logger)
			: base(dataSource, tag, config, channel,logger)
        {
			_Log = logger;
			// Nothing in this class changes SourceValue on this instance, so only code 55 is ever
			// cleared.
			_ClearSlots = new ClearSlots(55,_HartDataSource,_Log);
        }
        #endregion

        #region HartCommand overrides
        /// <summary>
        /// Slot or flag failures are reported through result.StatusCode, which is also returned.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            // result and diagnosticInfo start as S_OK and are then overwritten by whichever branch
            // runs.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), ResultID.S_OK);
            diagnosticInfo = new DiagnosticInfo(ResultID.S_OK);

            StatusCode returnValue = StatusCode.Bad;

            // Value 2 clears the slots holding code 55 and then switches off the
            // external-temperature flags. Convert.ToInt32 throws for text that is not a number,
            // and a null value converts to 0, so it takes the branch below.
            if(Convert.ToInt32(itemToWrite.Value) == 2)
            {
                returnValue = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                // Each flag write runs only if every earlier step passed IsGood, so the first
                // failure stops the chain and its status is what lands in result.StatusCode.
                if (StatusCode.IsGood(returnValue))
                {
                    ItemResult temporaryResult1 = null;
                    // diagnosticInfo is replaced by each data source write, so after the chain it
                    // holds the diagnostic of the last write that ran.
                    returnValue = _HartDataSource.Write(context, new ItemValue("EnableExternalTemperatureforGasCalc", false), out temporaryResult1, out diagnosticInfo);
                }

                if (StatusCode.IsGood(returnValue))
                {
                    ItemResult temporaryResult2 = null;
                    returnValue = _HartDataSource.Write(context, new ItemValue("EnableExternalTempModulusComp", false), out temporaryResult2, out diagnosticInfo);
                }

                if (StatusCode.IsGood(returnValue))
                {
                    ItemResult temporaryResult3 = null;
                    // EnableExternalTemperatureforGasCalc is written false again here, the same
                    // write as the first step of the chain.
                    returnValue = _HartDataSource.Write(context, new ItemValue("EnableExternalTemperatureforGasCalc", false), out temporaryResult3, out diagnosticInfo);
                }

                if (StatusCode.IsGood(returnValue))
                {
                    ItemResult temporaryResult4 = null;
                    returnValue = _HartDataSource.Write(context, new ItemValue("EnableExternalTempVisc", false), out temporaryResult4, out diagnosticInfo);
                }

                result.StatusCode = returnValue;
            }
			// Value 0 only clears the slots holding code 55 and leaves the flags untouched. Any
			// other value runs neither branch, and result.StatusCode keeps what it had when result
			// was created.
			if(Convert.ToInt32(itemToWrite.Value) == 0)
			{
                returnValue = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);

                result.StatusCode = returnValue;
            }

            // The return value is taken from result rather than returnValue, so callers see the
            // same code in both.
            return result.StatusCode;
        }

        /// <summary>
        /// Each item goes through the single-item Write. The status of the last failed item is
        /// returned. Per-item results and diagnostics are added to the returned collections.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection,
	                                     out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnStatusCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();

            // These placeholders are overwritten by each call's out parameters before being added.
            ItemResult temporaryItemResult = new ItemResult();
            DiagnosticInfo temporaryDiagnosticInfo = new DiagnosticInfo();

            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (ItemValue item in itemsToWrite)
            {
                StatusCode itemStatusCode = Write(context, item, out temporaryItemResult, out temporaryDiagnosticInfo);
                resultCollection.Add(temporaryItemResult);
                diagnosticInfo.Add(temporaryDiagnosticInfo);
                // Processing goes on after a failure, so every item still gets a result and a
                // diagnostic, and both collections keep the input order.
                if (!StatusCode.IsGood(itemStatusCode))
                {
                    returnStatusCode = itemStatusCode;
                }
            }

            return returnStatusCode;
        }
        #endregion
    }

    /// <summary>
    /// Write command that, given 0, clears every slot holding the code from this command's reply
    /// tag of the same item name. Other values are accepted without any device write.
    /// </summary>
    public class PollingSourceWriteCommand : SimpleWriteHartCommand
    {
        #region members

        /// <summary>
        /// Helper starting at code 53. Write replaces its SourceValue with the reply tag's value
        /// before each clear.
        /// </summary>
        ClearSlots _ClearSlots;
        #endregion

        #region Constructors
        public PollingSourceWriteCommand(ILogger logger) : base(logger)
        {
			_Log = logger;
			_ClearSlots = new ClearSlots(53, _HartDataSource,_Log);
        }

        public PollingSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag,
		                           HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
			_ClearSlots = new ClearSlots(53, _HartDataSource,_Log);
		}

        #endregion

        #region HartCommand overrides
        /// <summary>
        /// Returns only Good or Bad; the detailed code stays in result.StatusCode.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode returnStatusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), ResultID.S_OK);
            diagnosticInfo = new DiagnosticInfo(ResultID.S_OK);
			// Only 0 triggers a clear, and Convert.ToInt32 turns a null value into 0, so null also
			// clears.
			if(System.Convert.ToInt32(itemToWrite.Value) == 0)
			{
                // The code to clear comes from the reply tag that matches the item name, not from
                // the written value. If no tag matches, nothing is written and the result stays
                // S_OK.
                HartParameterTag tempTag = _Tag.Reply.Find(itemToWrite.Name);
                if (tempTag != null)
                {
                    // Convert.ToInt16 throws if the tag value is not numeric or lies outside the
                    // Int16 range.
                    _ClearSlots.SourceValue = System.Convert.ToInt16(tempTag.Value);
                    result.StatusCode = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                }
            }
			else
			{
                result.StatusCode = returnStatusCode;
			}
			// Any result code other than S_OK is reduced to Bad in the return value, while result
			// keeps the detailed code.
			if(result.StatusCode.Code != ResultID.S_OK)
			{
				return StatusCode.Bad;
			}


            return returnStatusCode;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection,
	                                     out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnStatusCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();

            ItemResult temporaryItemResult = new ItemResult();
            DiagnosticInfo temporaryDiagnosticInfo = new DiagnosticInfo();

            diagnosticInfo = new DiagnosticInfoCollection();

            // Every item is written, and a failing item's status replaces the running status.
            foreach (ItemValue item in itemsToWrite)
            {
                StatusCode itemStatusCode = Write(context, item, out temporaryItemResult, out temporaryDiagnosticInfo);
                resultCollection.Add(temporaryItemResult);
                diagnosticInfo.Add(temporaryDiagnosticInfo);
                if (!StatusCode.IsGood(itemStatusCode))
                {
                    returnStatusCode = itemStatusCode;
                }
            }

            return returnStatusCode;
        }

        #endregion
    }

    /// <summary>
    /// Reads the four polled-variable slots and writes 251 into each one whose code equals
    /// SourceValue. Commands create it with their own data source and may change SourceValue before
    /// calling ClearSourceSlots.
    /// </summary>
    public class ClearSlots : SimpleWriteHartCommand
    {
        /// <summary>
        /// Public so callers can change the code to clear between calls; the constructor argument
        /// overrides this starting 55.
        /// </summary>
        public int SourceValue = 55;

        /// <summary>
        /// Takes the data source directly, so it reuses the one the creating command already holds.
        /// </summary>
        public ClearSlots(int sourcevalue, HartDataSource hartDataSource, ILogger logger) : base(logger)
        {
            SourceValue = sourcevalue;
            _HartDataSource = hartDataSource;
        }
		public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo)
		{
			ItemCollection ItemsToRead = new ItemCollection();
			ItemsToRead.Add(new Item("PolledVariableCode1"));
			ItemsToRead.Add(new Item("PolledVariableCode2"));
			ItemsToRead.Add(new Item("DEN_PolledVariable_Code3"));
			ItemsToRead.Add(new Item("DEN_PolledVariable_Code4"));

			ItemValueResultCollection ResultsCollection;
			DiagnosticInfoCollection diagnosticCollection;
			// A failed read returns Bad before any slot is written.
			StatusCode returnStatusCode = _HartDataSource.Read(context, ItemsToRead, out ResultsCollection, out diagnosticCollection);
			if(!StatusCode.IsGood(returnStatusCode))
			{
				return StatusCode.Bad;
			}

			// Contains checks the name, while the index reads by position, which assumes the data
			// source returns results in the order they were requested. Slots with a null value are
			// skipped.
			if (ResultsCollection.Contains("PolledVariableCode1") && ResultsCollection[0].Value != null)
			{
				// Example: with SourceValue 53 and slot values 53, 7, 53, 0, 251 is written to
				// slots 1 and 3 only.
				returnStatusCode = WritePolledVariableCode("PolledVariableCode1", System.Convert.ToInt32(ResultsCollection[0].Value), context, diagnosticInfo);
				// The first failed write returns Bad at once, so later slots keep their codes.
				if (!StatusCode.IsGood(returnStatusCode))
				{
					return StatusCode.Bad;
				}
			}
			if (ResultsCollection.Contains("PolledVariableCode2") && ResultsCollection[1].Value != null)
			{
				returnStatusCode = WritePolledVariableCode("PolledVariableCode2", System.Convert.ToInt32(ResultsCollection[1].Value), context, diagnosticInfo);
				if (!StatusCode.IsGood(returnStatusCode))
				{
					return StatusCode.Bad;
				}
			}
			if (ResultsCollection.Contains("DEN_PolledVariable_Code3") && ResultsCollection[2].Value != null)
			{
				returnStatusCode = WritePolledVariableCode("DEN_PolledVariable_Code3", System.Convert.ToInt32(ResultsCollection[2].Value), context, diagnosticInfo);
				 if (!StatusCode.IsGood(returnStatusCode))
				{
					return StatusCode.Bad;
				}
			}
			if (ResultsCollection.Contains("DEN_PolledVariable_Code4") && ResultsCollection[3].Value != null)
			{
				returnStatusCode = WritePolledVariableCode("DEN_PolledVariable_Code4", System.Convert.ToInt32(ResultsCollection[3].Value), context, diagnosticInfo);
				if (!StatusCode.IsGood(returnStatusCode))
				{
					return StatusCode.Bad;
				}
			}

			// Reaching here means the read and every slot check passed IsGood, and the status of
			// the last of those steps is returned.
			return returnStatusCode;
		}

		/// <summary>
		/// Writes 251 to the named slot only when value equals SourceValue. Slots that do not match
		/// count as Good and need no device write.
		/// </summary>
		public StatusCode WritePolledVariableCode(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
		{
			if(value == SourceValue)
			{
				ItemResult temporaryResult = null;
				// diagnosticInfo is a by-value parameter here, so the diagnostic from this write
				// does not reach the caller's variable.
				return _HartDataSource.Write(context, new ItemValue(name, 251), out temporaryResult, out diagnosticInfo);
			}
			return StatusCode.Good;
		}
    }

    /// <summary>
    /// Puts the code from this command's reply tag into one of the four slots, chosen by the
    /// written value 0 to 3. Before that, it clears the code from any slots already holding it.
    /// </summary>
    public class PollingSlotWriteCommand : HartCommand
    {
        #region members

        /// <summary>
        /// Created only in the full constructor. It starts at 53, but Write replaces SourceValue on
        /// every call.
        /// </summary>
        private ClearSlots _ClearSlots;
        #endregion

        #region ctor

        public PollingSlotWriteCommand(ILogger logger) : base(logger)
        {
        }

        public PollingSlotWriteCommand(IDataSource dataSource, HartCommandDefinition tag,
		                               HartConfiguration config, IChannel channel, ILogger logger)
			: base(dataSource, tag, config, channel,logger)
        {
			_Log = logger;
			_ClearSlots = new ClearSlots(53,_HartDataSource,_Log);
        }
        #endregion

        #region HartCommand overrides
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode returnStatusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), ResultID.S_OK);
            diagnosticInfo = new DiagnosticInfo(ResultID.S_OK);
			
			// If no reply tag matches the item name, nothing is cleared or written and Bad is
			// returned.
			HartParameterTag tempTag = _Tag.Reply.Find(itemToWrite.Name);
			if(tempTag != null)
			{

                _ClearSlots.SourceValue = System.Convert.ToInt16(tempTag.Value);
                result.StatusCode = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
				// A failed clear stops before the slot write.
				if(result.StatusCode.Code != ResultID.S_OK)
				{
					return StatusCode.Bad;
				}
			
				ItemResult TempResult = null;
				// Example: tag value 53 and written value 2 clear every slot holding 53, then
				// write 53 to DEN_PolledVariable_Code3. Values outside 0 to 3 fall through to Bad,
				// but the clear has already run by then.
				if(System.Convert.ToInt16(itemToWrite.Value) == 0)
				{
                    // The data source's status is returned directly. result keeps the clear's
                    // status, and diagnosticInfo is replaced by this write's diagnostic.
                    return _HartDataSource.Write(context, new ItemValue("PolledVariableCode1",tempTag.Value), out TempResult, out diagnosticInfo);
				}
				if(System.Convert.ToInt16(itemToWrite.Value) == 1)
				{
                    return _HartDataSource.Write(context, new ItemValue("PolledVariableCode2",tempTag.Value), out TempResult, out diagnosticInfo);
				}
				if(System.Convert.ToInt16(itemToWrite.Value) == 2)
				{
                    return _HartDataSource.Write(context, new ItemValue("DEN_PolledVariable_Code3",tempTag.Value), out TempResult, out diagnosticInfo);
				}
				if(System.Convert.ToInt16(itemToWrite.Value) == 3)
				{
                    return _HartDataSource.Write(context, new ItemValue("DEN_PolledVariable_Code4",tempTag.Value), out TempResult, out diagnosticInfo);
				}
			}
			return StatusCode.Bad;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection,
	                                     out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnStatusCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();

            ItemResult temporaryItemResult = new ItemResult();
            DiagnosticInfo temporaryDiagnosticInfo = new DiagnosticInfo();

            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (ItemValue item in itemsToWrite)
            {
                // Every item is attempted, and a failing item's status replaces the running
                // status.
                StatusCode itemStatusCode = Write(context, item, out temporaryItemResult, out temporaryDiagnosticInfo);
                resultCollection.Add(temporaryItemResult);
                diagnosticInfo.Add(temporaryDiagnosticInfo);
                if (!StatusCode.IsGood(itemStatusCode))
                {
                    returnStatusCode = itemStatusCode;
                }
            }

            return returnStatusCode;
        }
        #endregion
    }
    /// <summary>
    /// Snapshot of the four slot codes, read once when the object is built. The caller sets
    /// PollingValue afterwards, and it is compared against that snapshot.
    /// </summary>
    public class PollingVariables
    {
        public int PollingValue;
        private HartDataSource _HartDataSource = null;
        /// <summary>
        /// Replaced by the collection the data source returns in ReadPolledVariables, so later slot
        /// changes are not seen by this instance.
        /// </summary>
        private ItemValueResultCollection newResultCollection = new ItemValueResultCollection();
		public PollingVariables(HartDataSource HartDataSource)
		{
            _HartDataSource = HartDataSource;
            ReadPolledVariables();
		}
		/// <summary>
		/// True when at least one slot in the snapshot equals PollingValue. Slots that are missing
		/// or null count as no match.
		/// </summary>
		public bool PollingAssignedtoAnySlot()
		{
			bool result1 = false;
			bool result2 = false;
			bool result3 = false;
			bool result4 = false;

			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				result1 = System.Convert.ToInt32(newResultCollection[0].Value) == PollingValue ? true : false ;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				result2 = System.Convert.ToInt32(newResultCollection[1].Value) == PollingValue ? true : false;
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
			{
				result3 = System.Convert.ToInt32(newResultCollection[2].Value) == PollingValue ? true : false;
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
			{
				result4 = System.Convert.ToInt32(newResultCollection[3].Value) == PollingValue ? true : false;
			}
			if(result1 | result2 | result3 | result4)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the index, 0 to 3, of the first slot in order that holds PollingValue, or -1 if
		/// none does. Example: a snapshot of 9, 53, 53, 0 with PollingValue 53 gives 1.
		/// </summary>
		public int GetPollingSlot()
		{
			if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
			{
				if(System.Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
					return 0;
			}
			if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
			{
				if (System.Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
					return 1;
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[2].Value != null)
			{
				if (System.Convert.ToInt32(newResultCollection[2].Value) == PollingValue)
					return 2;
			}
			if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[3].Value != null)
			{
				if (System.Convert.ToInt32(newResultCollection[3].Value) == PollingValue)
					return 3;
			}
			return -1;
		}
        private void ReadPolledVariables()
        {
            DiagnosticInfoCollection diagnosticCollection = new DiagnosticInfoCollection();

            ItemCollection ItemsToRead = new ItemCollection();
            ItemsToRead.Add(new Item("PolledVariableCode1"));
            ItemsToRead.Add(new Item("PolledVariableCode2"));
            ItemsToRead.Add(new Item("DEN_PolledVariable_Code3"));
            ItemsToRead.Add(new Item("DEN_PolledVariable_Code4"));
            // Runs with a new OperationContext, not one passed in by a caller.
            StatusCode returnStatusCode = _HartDataSource.Read(new OperationContext(), ItemsToRead, out newResultCollection, out diagnosticCollection);
        }
    }
}
