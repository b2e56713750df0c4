/*
 * Event arguments naming the data source that connected; only this class or subclasses can replace
 * it.
 */
using System;

namespace SOLRELIO.Network
{
    public class DataSourceConnectedEventArgs : EventArgs
    {
        public IDataSource DataSource { get; protected set; }

        public DataSourceConnectedEventArgs(IDataSource dataSource)
        {
            this.DataSource = dataSource;
        }
    }
}
