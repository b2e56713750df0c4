namespace SOLRELIO.HART
{
    /// <summary>
    /// Base class for HART data types
    /// </summary>
    public abstract class HartDataType
    {
        /// <summary>
        /// Const values for HARTTypes
        /// </summary>
        public const string Bool = "Bool";
        /// <summary>
        /// These names are compared as plain strings, so renaming a value breaks every match
        /// against stored type text.
        /// </summary>
        public const string Byte = "Byte";
        public const string Int16 = "Int16";
        public const string Int24 = "Int24";
        public const string Int32 = "Int32";
        public const string Float = "Float";
        public const string Packed = "Packed";
        public const string String = "String";
        public const string Date = "Date";
        public const string UInt16 = "UInt16";
        public const string UInt32 = "UInt32";   
    }
}
