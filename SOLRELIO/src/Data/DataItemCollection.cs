/*
 * Holds data items keyed by name for lookup, and disposes the DataItem instances it contains when
 * the collection is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
    public class DataItemCollection : KeyedCollection<string, IDataItem>, IDisposable
    {
        /// <summary>
        /// Adding a second item with the same Name makes KeyedCollection throw an
        /// ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(IDataItem item)
        {
            return item.Name;
        }
        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                IEnumerator<IDataItem> enumerator = this.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Items that are not DataItem instances are removed without being disposed.
                    DataItem dataItem = enumerator.Current as DataItem;
                    if (dataItem != null)
                    {
                        dataItem.Dispose();
                        dataItem = null;
                    }
                }
                this.Items.Clear();
            }
        }

        #endregion
    }
}
