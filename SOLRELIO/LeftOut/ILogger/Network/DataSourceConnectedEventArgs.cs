/*
 * Event arguments carrying a connected data source; only this class or subclasses can reassign
 * DataSource.
 */
namespace SOLRELIO.Network
{
    using System;

    public class DataSourceConnectedEventArgs : EventArgs
    {
        public IDataSource DataSource { get; protected set; }

        public DataSourceConnectedEventArgs(IDataSource dataSource)
        {
            this.DataSource = dataSource;
        }
    }
}
