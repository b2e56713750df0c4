namespace SOLRELIO.Network
{
    /// <summary>
    /// A unique identifier for a channel in the connected device.
    /// </summary>
    public class ChannelIdentity
    {
        /// <summary>
        /// _HashKey - _
        /// </summary>
        protected int _HashKey;

        /// <summary>
        /// _UniqueKey - _
        /// </summary>
        protected string _UniqueKey;

        /// <summary>
        /// Gets the unique key.
        /// </summary>
        public string UniqueKey
        {
            get
            {
                return _UniqueKey;
            }
        }
    }
}
