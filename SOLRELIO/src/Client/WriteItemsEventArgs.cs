using System;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Carries the item values about to be written; handlers may add or remove values before the
    /// write is sent.
    /// </summary>
    public class WriteItemsEventArgs : EventArgs
    {
        public WriteItemsEventArgs(ItemValueCollection itemValueCollection)
        {
            ItemValueCollection = itemValueCollection;
        }

        public ItemValueCollection ItemValueCollection { get; private set; }
    }
}
