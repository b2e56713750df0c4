namespace SOLRELIO.Network
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Data sources are keyed by DeviceID; adding two with the same ID throws.
    /// </summary>
    public class DataSourceCollection : KeyedCollection<string, IDataSource>
    {
        #region Protected Methods

        /// <summary>
        /// Gets the key for item.
        /// </summary>
        /// <param name="dataSource">item.</param>
        /// <returns>Retuens key.</returns>
        protected override string GetKeyForItem(IDataSource dataSource)
        {
            return dataSource.DeviceID;
        }

        #endregion
    }
}
