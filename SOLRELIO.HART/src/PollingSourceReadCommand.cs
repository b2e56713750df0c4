/*
 * Reports, for each requested item, how its polling source is set up, using the HART data source
 * and a PollingVariables helper. For Bool reply tags it returns 1 or 0, depending on whether the
 * tag's polling value is assigned to any slot. Five temperature-source names are checked first
 * against four external-temperature enable flags, and they can get the value 2 instead. For tags
 * of other types it returns the slot that GetPollingSlot reports. A single PollingVariables
 * instance is reused, with its PollingValue reset for each item.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Command description
    /// Command name - PollingSourceRead
    /// </summary>
    public class PollingSourceReadCommand : HartCommand
    {
        #region Public Constuctors
        public PollingSourceReadCommand(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Constructors

        public PollingSourceReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        #endregion

        #region Functions
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            diagnosticInfo = new DiagnosticInfoCollection();

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();

            // One helper is shared by every item in the loop; PollingValue is set again before
            // each query, so no value carries over from one item to the next.
            PollingVariables pollingVariables = new PollingVariables(_HartDataSource);
            #region Command Read

            foreach (Item controldata in itemsToRead)
            {
                ItemValueResult itemValueResult = new ItemValueResult();
                itemValueResult.Name = controldata.Name;
                // A result is added for every requested name before any lookup, so a name with no
                // tag in _Tag.Reply still shows up in values, but without a value or status.
                values.Add(itemValueResult);

                //get control status value
                HartParameterTag commandTag = _Tag.Reply.Find(controldata.Name);
                if (commandTag != null)
                {
                    if (commandTag.DataType == "Bool")
                    {
                        bool isToAddtoPolling = true;

                        // Only these five source names trigger the read of the
                        // external-temperature enable flags. "TemparatureSourceExt" is tested
                        // later, and its value 2 branch is reached
                        // only through this condition.
                        if ((controldata.Name == "TemparatureSource" || controldata.Name == "TemparatureSource_BaseDen" || controldata.Name == "LineTemparatureSource") || controldata.Name == "RefViscosityTempSource" || controldata.Name == "TemparatureSourceExt")
                        {


                            diagnosticInfo = new DiagnosticInfoCollection();
                            ItemCollection items = new ItemCollection();
                            items.Add(new Item("EnableUseExternalTempForCalcs"));
                            items.Add(new Item("EnableExternalTempModulusComp"));
                            items.Add(new Item("EnableExternalTemperatureforGasCalc"));
                            items.Add(new Item("EnableExternalTempVisc"));

                            ItemValueResultCollection original = new ItemValueResultCollection();

                            // The four flags are read again for each matching item, each time
                            // under a new OperationContext, and diagnosticInfo is replaced each
                            // time, so only the last read's diagnostics are returned. status is
                            // overwritten here and is both the method's return value and the
                            // status given to later items.
                            status = _HartDataSource.Read(new OperationContext(), items, out original, out diagnosticInfo);
                            if (StatusCode.IsGood(status))
                            {
                                // The guard passes as soon as any one flag is present with a
                                // value. The flags are then taken by position 0 to 3, in the order
                                // they were requested, rather than by name.
                                if ((original.Contains("EnableUseExternalTempForCalcs") && original[0].Value != null) || (original.Contains("EnableExternalTempModulusComp") && original[1].Value != null) || (original.Contains("EnableExternalTemperatureforGasCalc") && original[2].Value != null) || (original.Contains("EnableExternalTempVisc") && original[3].Value != null))
                                {

                                    //convert for input 
                                    bool data1 = Convert.ToBoolean(original[0].Value);
                                    bool data2 = Convert.ToBoolean(original[1].Value);
                                    bool data3 = Convert.ToBoolean(original[2].Value);
                                    bool data4 = Convert.ToBoolean(original[3].Value);

                                    // For example, if EnableUseExternalTempForCalcs is false,
                                    // TemparatureSource gets 2 and skips the slot check. Items set
                                    // to 2 get no status.
                                    if (!data1 && controldata.Name == "TemparatureSource")
                                    {
                                        values[controldata.Name].Value = 2;
                                        isToAddtoPolling = false;
                                    }
                                    if (!data2 && controldata.Name == "LineTemparatureSource")
                                    {
                                        values[controldata.Name].Value = 2;
                                        isToAddtoPolling = false;
                                    }
                                    if (!data3 && controldata.Name == "TemparatureSource_BaseDen")
                                    {
                                        values[controldata.Name].Value = 2;
                                        isToAddtoPolling = false;
                                    }
                                    if (!data4 && controldata.Name == "RefViscosityTempSource")
                                    {
                                        values[controldata.Name].Value = 2;
                                        isToAddtoPolling = false;
                                    }
                                    if (!data1 && !data2 && !data3 && !data4 && controldata.Name == "TemparatureSourceExt")
                                    {
                                        values[controldata.Name].Value = 2;
                                        isToAddtoPolling = false;
                                    }

                                }
                            }
                        }
                        // This check runs when the flag read fails, when no flag has a value, or
                        // when the matching flag is true. In those cases the value comes from the
                        // slot check, while the status may be a failed status left by the flag
                        // read.
                        if (isToAddtoPolling)
                        {
                            // The tag's value is converted to Int16 and becomes the polling value
                            // that the helper looks up in the slots.
                            pollingVariables.PollingValue = Convert.ToInt16(commandTag.Value);
                            bool IsPolled = pollingVariables.PollingAssignedtoAnySlot();
                            if (!IsPolled)
                            {
                                //slot not  assigned
                                values[controldata.Name].Value = 0;
                            }
                            else
                            {
                                //assigned
                                values[controldata.Name].Value = 1;
                            }
                            values[controldata.Name].StatusCode = status;
                        }
                    }
                    else
                    {

                        pollingVariables.PollingValue = Convert.ToInt16(commandTag.Value);
                        // Non-Bool tags return the slot number from the helper instead of a 0/1
                        // flag.
                        values[controldata.Name].Value = pollingVariables.GetPollingSlot();
                        values[controldata.Name].StatusCode = status;
                    }
                }
            }

            #endregion
            // This is Good unless a flag read set another status; the last flag read decides it.
            return status;


        }
        #endregion
    }
}
