/*
 * Derives a single menu-password mode for a requested item from two boolean settings read through
 * the EthernetIP data source. Read picks the first requested item that has a name, reads
 * EnableDisplayOfflinePassword and EnableOfflineMenuPassword in that order, parses both as
 * booleans and appends a result named after the requested item to the returned values.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.EthernetIP;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;
using System;
using System.Linq;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class PasswordRequiredEnterMenuReadCommand : ModbusReadCommand
    {
        public PasswordRequiredEnterMenuReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            var status = StatusCode.Bad;
            diagnosticInfo = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();
            ItemCollection readEnterMenuPass = new ItemCollection();

            // Only the first named item is answered; any further items are ignored, and the
            // derived result later takes this item's name.
            var readEnteryMenuPass = itemsToRead.ToList().Where(N => !string.IsNullOrEmpty(N.Name)).FirstOrDefault();
            if (readEnteryMenuPass == null || string.IsNullOrEmpty(readEnteryMenuPass.Name))
            {
                this._Log.Error(String.Format("PasswordRequiredEnterMenuReadCommand :: Read : Read item is not available"));
                return status;
            }

            readEnterMenuPass.Add(new Item("EnableDisplayOfflinePassword"));
            readEnterMenuPass.Add(new Item("EnableOfflineMenuPassword"));
            // The order of the two added items matters: values[0] is taken as the display flag and
            // values[1] as the menu flag.
            status = this._EthernetIPDataSource.Read(context, readEnterMenuPass, out values, out diagnosticInfo);
            ItemValueResult resultEnterMenuPassword = new ItemValueResult();
            bool EnableDisplayOfflinePassword = false;
            // bool.TryParse accepts only the text True or False, in any letter case, so a value
            // whose string is, say, 1 fails here and the read status is returned without a derived
            // result.
            if (values == null || values.Count < 2 || values[0] == null || values[0].Value == null || !bool.TryParse(values[0].Value.ToString(), out EnableDisplayOfflinePassword))
            {
                this._Log.Error("PasswordRequiredEnterMenuReadCommand :: Read : Failed to parse the values[0] value");
                return status;
            }

            bool EnableOfflineMenuPassword = false;
            if (values[1] == null || values[1].Value == null || !bool.TryParse(values[1].Value.ToString(), out EnableOfflineMenuPassword))
            {
                this._Log.Error("PasswordRequiredEnterMenuReadCommand :: Read : Failed to parse the values[1] value");
                return status;
            }

            // The menu flag decides first: when it is true the result is 2, whatever the display
            // flag is; otherwise display true gives 1 and both false give 0. For example, display
            // true with menu false yields 1.
            if (!EnableOfflineMenuPassword)
            {
                if (!EnableDisplayOfflinePassword)
                {
                    resultEnterMenuPassword.Name = readEnteryMenuPass.Name.ToString();
                    resultEnterMenuPassword.Value = 0; //no password
                }
                else
                {
                    resultEnterMenuPassword.Name = readEnteryMenuPass.Name.ToString();
                    resultEnterMenuPassword.Value = 1; //start up password
                }
            }
            else
            {
                resultEnterMenuPassword.Name = readEnteryMenuPass.Name.ToString();
                resultEnterMenuPassword.Value = 2; //normal menu password
            }

            readEnterMenuPass.Clear();
            // The derived result is appended after the two raw flag values, so callers find it at
            // index 2 of values.
            values.Add(resultEnterMenuPassword);
            return status;
        }
    }
}
