namespace SOLRELIO.Common
{
    /// <summary>
    /// Defines Stop Bits types.
    /// </summary>
    public class StopBitsType
    {
        #region Stop Bits

        /// <summary>
        /// One.
        /// </summary>
        public const int One = 0;

        /// <summary>
        /// OnePointFive.
        /// </summary>
        public const int OnePointFive = 1;

        /// <summary>
        /// Two.
        /// </summary>
        public const int Two = 2;

        #endregion
    }
}
