namespace SOLRELIO.Core
{
    /// <summary>
    /// A parameter of a device command: its name and group, where it sits in the command's data
    /// (Index and Length in bytes, Position of a bit), its data type and its value.
    /// </summary>
    public class Parameter : IParameter
    {
        public string Name { get; set; }

        public string Group { get; set; }

        public int Index { get; set; }

        public int Length { get; set; }

        public int Position { get; set; }

        public string DataType { get; set; }

        public object Value { get; set; }
    }
}
