namespace SOLRELIO.Network
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Devices are keyed by DeviceID; adding two with the same ID throws.
    /// </summary>
    public class DeviceCollection : KeyedCollection<string, IDevice>
    {
        #region Protected Methods

        /// <summary>
        /// Gets the key for item.
        /// </summary>
        /// <param name="device">item.</param>
        /// <returns>Retuens key.</returns>
        protected override string GetKeyForItem(IDevice device)
        {
            return device.DeviceID;
        }

        #endregion
    }
}
