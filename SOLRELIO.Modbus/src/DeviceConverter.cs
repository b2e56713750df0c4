/*
 * Base classes for value converters, one for each direction between device and host. Each holds
 * the data source and a logger that can be replaced, and Initialize is an empty hook that
 * subclasses may override.
 */
using System.Diagnostics.Contracts;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostConverter
    {
        protected IModbusDataSource m_DataSource;

        protected ILogger _Log;
        public ILogger Logger
        {
            get { return _Log; }
            set { _Log = value; }
        }

        public DeviceToHostConverter(IModbusDataSource dataSource, ILogger logger)
        {
            _Log = logger;
            m_DataSource = dataSource;
        }

        public virtual void Initialize()
        { }
    };

    public class HostToDeviceConverter
    {
        protected IModbusDataSource _DataSource;

        protected ILogger _Log;

        public ILogger Logger
        {
            get { return _Log; }
            set { _Log = value; }
        }

        /// <summary>
        /// The constructor is protected, so only subclasses can create this converter, while
        /// DeviceToHostConverter has a public constructor.
        /// </summary>
        protected HostToDeviceConverter(IModbusDataSource dataSource, ILogger logger)
        {
            _Log = logger;
            _DataSource = dataSource;
        }

        public virtual void Initialize()
        { }
    };
}
