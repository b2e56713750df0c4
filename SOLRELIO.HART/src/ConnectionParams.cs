/*
 * A string-keyed dictionary of connection settings whose static fields supply the key names, as in
 * params[ConnectionParams.PORT]. BAUD_RATE's key text is "BAUDRATE", with no underscore.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.HART
{
    public class ConnectionParams : Dictionary<String, Object>
    {
        public static readonly String PORT          = "PORT";
        public static readonly String TYPE          = "TYPE";
        public static readonly String STOP_BITS     = "STOP_BITS";
        public static readonly String PARITY        = "PARITY";
        public static readonly String BAUD_RATE     = "BAUDRATE";
        public static readonly String ADDRESS       = "ADDRESS";
        public static readonly String TOGGLES_RTS   = "TOGGLES_RTS";
        public static readonly String MASTER_TYPE   = "MASTER_TYPE";

        public ConnectionParams()
            : base()
        {
        }
    }
}
