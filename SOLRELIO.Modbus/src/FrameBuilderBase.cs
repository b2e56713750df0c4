/*
 * Base for frame builders. It holds the Modbus data source and the tables that turn a location
 * type into a standard Modbus function code.
 */
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class FrameBuilderBase
    {
        protected IModbusDataSource _DataSource;
        /// <summary>
        /// Function codes used for generating read requests
        /// </summary>
        protected Dictionary<LocationType, byte> LocationReadFunctionCodeMap = new Dictionary<LocationType, byte>();

        /// <summary>
        /// Function codes used for generating write requests
        /// </summary>
        protected Dictionary<LocationType, byte> LocationWriteFunctionCodeMap = new Dictionary<LocationType, byte>();
        public FrameBuilderBase(IModbusDataSource dataSource)
        {
            _DataSource = dataSource;
            // Standard Modbus read codes: 1 reads coils, 2 reads discrete inputs, 3 reads holding
            // registers and 4 reads input registers.
            LocationReadFunctionCodeMap[LocationType.Coil] = 1;
            LocationReadFunctionCodeMap[LocationType.HoldingRegister] = 3;
            LocationReadFunctionCodeMap[LocationType.InputBit] = 2;
            LocationReadFunctionCodeMap[LocationType.InputRegister] = 4;

            // Only coils and holding registers get write codes, the single-write codes 5 and 6. A
            // write lookup for an input type finds no key.
            LocationWriteFunctionCodeMap[LocationType.Coil] = 5;
            LocationWriteFunctionCodeMap[LocationType.HoldingRegister] = 6;
        }
    }
}
