/*
 * Event arguments that carry the DataItem whose value, read, enabled state or visibility changed,
 * together with a delegate type for each of those events.
 */
using System;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Carries the data item whose value, state or visibility has changed.
    /// </summary>
    public class DataItemEventArgs : EventArgs
    {
        /// <summary>
        /// The six delegate types share one signature and differ only in name, which gives each
        /// event its own handler type.
        /// </summary>
        public delegate void DataItemValueChangedEventDelegate(object sender, DataItemEventArgs e);

        public delegate void DataItemReadEventDelegate(object sender, DataItemEventArgs e);

        public delegate void DataItemEnabledEventDelegate(object sender, DataItemEventArgs e);

        public delegate void DataItemDisabledEventDelegate(object sender, DataItemEventArgs e);

        public delegate void DataItemHiddenEventDelegate(object sender, DataItemEventArgs e);

        public delegate void DataItemVisibleEventDelegate(object sender, DataItemEventArgs e);

        public DataItemEventArgs(DataItem item)
        {
            // Stored as given; null is not rejected.
            Item = item;
        }

        public DataItem Item { get; private set; }
    }
}
