namespace SOLRELIO.HART
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;

    using SOLRELIO.Util;

    /// <summary>
    /// This class provides all the HART data item tag attributes for the device.
    /// </summary>
    public class HartDataItemTagCollection : KeyedCollection<string, HartDataItemDefinition>, IDisposable
    {
        #region Public Functions

        /// <summary>
        /// Items are keyed by Name, and KeyedCollection throws ArgumentException when two
        /// definitions share a name. The guard rejects a null item.
        /// </summary>
        protected override string GetKeyForItem(HartDataItemDefinition item)
        {
            Guard.ArgumentNotNull(item, "item");
            return item.Name;
        }

        /// <summary>
        /// Public dispose method. This will call the private dispose method
        /// that releases the items.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs the work of releasing the managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free any other managed objects here
                if (this.Items != null)
                {
                    // Each item is disposed before the underlying list is cleared. A second
                    // Dispose call finds an empty list and releases nothing.
                    foreach (var item in this)
                    {
                        if (item != null)
                        {
                            item.Dispose();
                        }
                    }
                    this.Items.Clear();
                }
            }
        }
        #endregion Public Functions
    }
}
