/*
 * Turns one enter-menu password setting into writes of two Boolean device items and sends them
 * through _EthernetIPDataSource. Write takes the first item with a non-empty name and parses its
 * value as UInt16. It maps that value onto EnableDisplayOfflinePassword and
 * EnableOfflineMenuPassword. Any failure before the write returns Bad and writes nothing.
 */
using SOLRELIO.Common;
using System;
using System.Linq;
using SOLRELIO.Network;
using SOLRELIO.EthernetIP;
using NLog;
using Logger = NLog.Logger;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class PasswordRequiredEnterMenuWriteCommand : ModbusWriteCommand
    {
        #region "Constructors"
        public PasswordRequiredEnterMenuWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger) 
            : base(dataSource, tag, config, channel, logger)
        {
            this.IsWriteCommand = true;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Returns Bad with empty results when no named item exists, when the value is not a
        /// UInt16, or when it is above 2. Otherwise it returns the data source's status. Only the
        /// first named item is used; any later items are ignored.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Validate input parameters.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            ItemValueCollection writeValues = new ItemValueCollection();
            if (itemsToWrite != null && itemsToWrite.Count > 0)
            {
                ItemValue EnterMenuValues = itemsToWrite.ToList().Where(N => (!string.IsNullOrEmpty(N.Name))).FirstOrDefault();
                if(EnterMenuValues == null || string.IsNullOrEmpty(EnterMenuValues.Name))
                {
                    _Log.Error(string.Format("PasswordRequiredEnterMenuWriteCommand :: Write : Read item is not available"));
                    return status;
                }
                UInt16 value;
                if (!UInt16.TryParse(EnterMenuValues.Value.ToString(), out value))
                {
                    _Log.Error("PasswordRequiredEnterMenuWriteCommand :: Write : Failed to parse the value.");
                    return status;
                }
                // 0 clears both flags, 1 sets the display password and clears the menu password,
                // and 2 sets only the menu password and leaves the display flag unwritten.
                // Example: value "2" gives one write, EnableOfflineMenuPassword = true; value "3"
                // gives none.
                if (value == 0)
                {
                    writeValues.Add(new ItemValue("EnableDisplayOfflinePassword", false));
                    writeValues.Add(new ItemValue("EnableOfflineMenuPassword", false));
                }
                else if (value == 1)
                {
                    writeValues.Add(new ItemValue("EnableDisplayOfflinePassword", true));
                    writeValues.Add(new ItemValue("EnableOfflineMenuPassword", false));
                }
                else if (value == 2)
                {
                    writeValues.Add(new ItemValue("EnableOfflineMenuPassword", true));
                }
                
            }

            // This is where values above 2 end up, because they leave the list empty.
            if (writeValues.Count <= 0)
            {
                _Log.Error("PasswordRequiredEnterMenuWriteCommand :: Write : itemValueCollecton is Null");
                return status;
            }

            // The data source's outputs replace results and diagnosticInfo. An error status is
            // logged, and the status is returned either way.
            status = this._EthernetIPDataSource.Write(context, writeValues, out results, out diagnosticInfo);
            if (StatusCode.IsError(status))
            {
                _Log.Error("PasswordRequiredEnterMenuWriteCommand :: Write : itemValueCollecton is null");
                return status;
            }

            return status;
        }
        #endregion
    }
}
