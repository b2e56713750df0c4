using System;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Carries the results of a write of a widget's items.
    /// </summary>
    public class ResultItemsEventArgs : EventArgs
    {
        public ResultItemsEventArgs(ItemResultCollection itemResultCollection)
        {
            ItemResultCollection = itemResultCollection;
        }

        public ItemResultCollection ItemResultCollection { get; private set; }
    }
}
