/*
 * Data sources keyed by DeviceID; adding one with an existing DeviceID throws ArgumentException.
 */
using System.Collections.ObjectModel;

namespace SOLRELIO.Network
{
    public class DataSourceCollection
         : KeyedCollection<string, IDataSource>
    {
        protected override string GetKeyForItem(IDataSource dataSource)
        {
            return dataSource.DeviceID;
        }
    }
}
