namespace SOLRELIO.Core
{
    /// <summary>
    /// A parameter of a device command: where its value sits in the command's data and what it holds.
    /// </summary>
    public interface IParameter
    {
        string Name { get; }

        string Group { get; }

        string DataType { get; }

        object Value { get; set; }

        int Length { get; }

        int Position { get; }
    }
}
