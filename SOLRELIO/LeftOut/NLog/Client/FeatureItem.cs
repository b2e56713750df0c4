namespace SOLRELIO.Client
{
    /// <summary>
    /// Feature Item with Name and its value
    /// </summary>
    public class FeatureItem
    {
        /// <summary>
        /// Variable Name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Item value
        /// </summary>
        public object Value
        {
            // Holds the raw read value, boxed as returned by the device.
            get;
            set;
        }

    }
}
