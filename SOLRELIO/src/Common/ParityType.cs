namespace SOLRELIO.Common
{
    /// <summary>
    /// Defines Parity types.
    /// </summary>
    public class ParityType
    {
        #region Parity Types

        /// <summary>
        /// None.
        /// </summary>
        public const int None = 0;

        /// <summary>
        /// Odd.
        /// </summary>
        public const int Odd = 1;

        /// <summary>
        /// Even.
        /// </summary>
        public const int Even = 2;

        /// <summary>
        /// Mark.
        /// </summary>
        public const int Mark = 3;

        /// <summary>
        /// Space.
        /// </summary>
        public const int Space = 4;
        #endregion
    }
}
