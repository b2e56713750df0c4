/*
 * A Modbus data source that adds no behaviour of its own: both constructors pass their arguments
 * straight to ModbusDataSource, one with and one without connection properties.
 */
using System.IO.Ports;

using SOLRELIO.Util;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;


namespace SOLRELIO.Modbus
{
    public class GenericDataSource : ModbusDataSource
    {

        public GenericDataSource(IDPIApplication solrelioApplication, ILogger logger)
            : base(solrelioApplication, logger)
        {
            
        }
        public GenericDataSource(NamedProperties connectionProperties, IDPIApplication solrelioApplication, ILogger logger)
            : base(connectionProperties, solrelioApplication, logger)
        {
        }
    }
}
