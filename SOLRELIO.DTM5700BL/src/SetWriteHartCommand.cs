using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.HART;
using SOLRELIO.Util;

using SOLRELIO.Network;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class used for sending Set-Write command to the hart device
    /// </summary>
    public class SetWriteHartCommand : HartCommand
    {
        #region Fields
        /// <summary>
        /// Request field name that always receives the group index rather than a user or device
        /// value.
        /// </summary>
        private readonly String Index_Code_To_Read = "IndexCodeToRead";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the WriteHartCommand class with the 
        /// specified dataSource and request and response tag and config and
        /// channel.
        /// </summary>
        /// <param name="dataSource">Interface pointer to a HART data source</param>        
        /// <param name="tag">tag to be used to create the command</param>
        /// <param name="config">Interface pointer to a HART configuration</param>
        /// <param name="channel">Physical channel on which command is to be executed</param>
        /// <param name="logger">Logger to record exceptions and possibly perform instrumentation</param>
        public SetWriteHartCommand(SOLRELIO.Network.IDataSource dataSource, HartCommandDefinition tag,
        HartConfiguration config, SOLRELIO.Network.IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }
        #endregion

        #region Methods

        #region Write

        #region Collection

        /// <summary>
        /// Write the collection parameter to a hart Device.
        /// </summary>
        /// <param name="context">Client context for the write service request</param>
        /// <param name="itemsToWrite">The item values to write</param>
        /// <param name="results">Status codes for the item values</param>
        /// <param name="diagnosticInfo">Service specific diagnostic information</param>
        /// <returns>return command write status</returns>  
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            int defaultIndex = -1;
            diagnosticInfo = null;

            // Create a dectionary and populate it, based on the Index code of the HartParameter
            Dictionary<Int32, HartParameterTagCollection> groupedParameters = new Dictionary<Int32, HartParameterTagCollection>();
            // Create a first dictionary of Uncommon code index
            HartParameterTagCollection firstDictionaryOfUncommonIndexCode = new HartParameterTagCollection();

            //validates the command is configured as write command and matching requested parameter with configured parameter
            //Populates the common And Extended HartParameter
            foreach (ItemValue itemValue in itemsToWrite)
            {
                ItemValueResult result = new ItemValueResult();
                result.Name = itemValue.Name;
                // Extended reply parameters carry a group index in their Value; plain reply
                // parameters have none and are pooled separately.
                HartParameterTag parameter = _Tag.ExtendedReply.Find(itemValue.Name);
                if (parameter == null)
                {
                    parameter = _Tag.Reply.Find(itemValue.Name);
                    if (parameter != null)
                    {
                        firstDictionaryOfUncommonIndexCode.Add(parameter);
                    }
                    continue;
                }

                // A missing or non-numeric index puts the parameter in group 0.
                int index = 0;
                if (parameter.Value != null)
                {
                    Int32.TryParse(parameter.Value.ToString(), out index);
                }

                if (!groupedParameters.ContainsKey(index))
                {
                    groupedParameters[index] = new HartParameterTagCollection();
                    if (defaultIndex == -1)
                    {
                        // The first group created becomes the home for parameters that carry no
                        // index.
                        defaultIndex = index;
                    }
                }
                groupedParameters[index].Add(parameter);
            }
            if (firstDictionaryOfUncommonIndexCode.Count > 0)
            {
                // If only plain reply parameters were requested, they form group 0 on their own.
                if (defaultIndex == -1)
                {
                    groupedParameters[0] = firstDictionaryOfUncommonIndexCode;
                }
                else
                {
                    foreach (HartParameterTag member in firstDictionaryOfUncommonIndexCode)
                    {
                        groupedParameters[defaultIndex].Add(member);
                    }
                }
            }

            Dictionary<string, string> groupForSelectedItems = new Dictionary<string, string>();
            Dictionary<string, string> itemsSelectedForGroup = new Dictionary<string, string>();
            SOLRELIO.Data.ItemCollection itemsToReadFromHart = new ItemCollection();
            // One Set command is sent per group, so requesting items from three index groups sends
            // three commands, each with its own index.
            foreach (int index in groupedParameters.Keys)
            {
                bool forceRead = false;
                string missingItemAlreadyRead = string.Empty;
                groupForSelectedItems.Clear();
                itemsSelectedForGroup.Clear();
                itemsToReadFromHart.Clear();
                // A fresh request collection per group keeps values from the previous group out of
                // this one.
                _Request.Parameters = GetWriteParameterCollection();
                foreach (HartParameterTag paramTag in _Tag.ExtendedRequest)
                {
                    int tagIndex = 0;
                    if (paramTag.Value != null)
                    {
                        Int32.TryParse(paramTag.Value.ToString(), out tagIndex);
                    }
                    if (index == tagIndex)
                    {
                        // The mapping runs both ways: a request field's group name leads to the
                        // requested item name, and the item name leads back to its group.
                        groupForSelectedItems.Add(paramTag.Group, paramTag.Name);

                        itemsSelectedForGroup.Add(paramTag.Name, paramTag.Group);

                        // Values for grouped fields the caller did not supply are read from the
                        // device first so the Set does not overwrite them.
                        if (!groupedParameters[index].Contains(paramTag.Name))
                        {
                            itemsToReadFromHart.Add(new Item(paramTag.Name));
                            forceRead = true;
                        }
                        else
                        {
                            missingItemAlreadyRead = paramTag.Name;
                        }
                    }

                }

                foreach (HartParameterTag param in _Tag.Request)
                {
                    // Request fields with no configured value and no grouped item must also be
                    // filled from the device.
                    if (!groupForSelectedItems.ContainsKey(param.Name) && param.Value == null)
                    {
                        itemsToReadFromHart.Add(new Item(param.Name));
                    }
                }
                ItemValueResultCollection readValues = null;
                DiagnosticInfoCollection readDiagnosticInfo = null;
                StatusCode readStatus = StatusCode.Good;

                if (itemsToReadFromHart.Count > 0)
                {
                    // When only plain request fields are missing, one already-supplied item is
                    // added so that the read list holds at least one grouped item.
                    if (!forceRead)
                    {
                        // add at least 1 value to the itemsToReadFromHart collection
                        // so that the command doesnt throw false exception
                        itemsToReadFromHart.Add(new Item(missingItemAlreadyRead));
                    }

                    readStatus = _HartDataSource.Read(new OperationContext(), itemsToReadFromHart, out readValues, out readDiagnosticInfo);
                }

                // A failed read sends no Set for this group; the first failing status is kept.
                if (!StatusCode.IsGood(readStatus))
                {
                    if (StatusCode.IsGood(status))
                    {
                        status = readStatus;
                    }
                    continue;
                }

                // Request fields are filled in this order: the group index, then the caller's
                // values, then the values read from the device, then 0 for any field still empty.
                foreach (HartParameter param in _Request.Parameters)
                {
                    string itemCheck = param.Name;
                    if (groupForSelectedItems.ContainsKey(itemCheck))
                    {
                        itemCheck = groupForSelectedItems[itemCheck];
                    }

                    if (itemCheck == Index_Code_To_Read)
                    {
                        param.Value = index;
                    }
                    else if (itemsToWrite.Contains(itemCheck))
                    {
                        param.Value = itemsToWrite[itemCheck].Value;
                    }
                    else if (readValues != null && readValues.Contains(itemCheck))
                    {
                        param.Value = readValues[itemCheck].Value;
                    }
                    else if (param.Value == null)
                    {
                        param.Value = 0;
                    }
                }
                // Send Set.
                _Response.Parameters = GetReadParameterCollection();
                // The command is sent for every group whose read, if needed, succeeded; the first
                // failing status is kept.
                StatusCode groupStatus = ExecuteCommand(context);
                if (StatusCode.IsGood(status))
                {
                    status = groupStatus;
                }
            }
            foreach (SOLRELIO.Data.ItemValue itemToWrite in itemsToWrite)
            {
                SOLRELIO.Data.ItemResult result = new ItemResult(new SOLRELIO.Data.ItemIdentifier(itemToWrite.Name));


                // Every written item gets the same status, the first failure of any group or Good.
                result.StatusCode = status;
                results.Add(result);
            }
            return status;
        }

        #endregion

        #endregion // write
        #endregion // methods
    }
}
