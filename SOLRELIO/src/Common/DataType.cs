namespace SOLRELIO.Common
{
    /// <summary>
    /// Defines constants corresponding to Data types.
    /// </summary>
    public class DataType
    {
        #region Data Types

        /// <summary>
        /// Bool.
        /// </summary>
        public const string Bool = "Bool";

        /// <summary>
        /// Byte.
        /// </summary>
        public const string Byte = "Byte";

        /// <summary>
        /// Int16.
        /// </summary>
        public const string Int16 = "Int16";

        /// <summary>
        /// Int24.
        /// </summary>
        public const string Int24 = "Int24";

        /// <summary>
        /// Int.
        /// </summary>
        public const string Int = "Int";

        /// <summary>
        /// Int32.
        /// </summary>
        public const string Int32 = "Int32";

        /// <summary>
        /// Float.
        /// </summary>
        public const string Float = "Float";

        /// <summary>
        /// Packed.
        /// </summary>
        public const string Packed = "Packed";

        /// <summary>
        /// String.
        /// </summary>
        public const string String = "String";

        /// <summary>
        /// Date.
        /// </summary>
        public const string Date = "Date";

        /// <summary>
        /// UInt16.
        /// </summary>
        public const string UInt16 = "UInt16";

        /// <summary>
        /// UInt24.
        /// </summary>
        public const string UInt24 = "UInt24";

        /// <summary>
        /// UInt32.
        /// </summary>
        public const string UInt32 = "UInt32";

        /// <summary>
        /// Double.
        /// </summary>
        public const string Double = "Double";

        #endregion
    }
    // End of file DataTypes.cs
}
