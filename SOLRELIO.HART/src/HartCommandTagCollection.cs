namespace SOLRELIO.HART
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;

    using SOLRELIO.Util;

    /// <summary>
    /// This class provides all the HART command tag attributes for the device.
    /// </summary>
    public class HartCommandTagCollection : KeyedCollection<string, HartCommandDefinition>, IDisposable
    {
        #region Public Functions

        /// <summary>
        /// Keyed by Name. GetCommandByName looks commands up by this key and RemoveCommandTag
        /// removes by it. A duplicate name makes KeyedCollection throw ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(HartCommandDefinition item)
        {
            Guard.ArgumentNotNull(item, "HartCommandDefinition");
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
