namespace SOLRELIO.Common
{
    /// <summary>
    /// An item that can be printed as a line of title, name, value text and unit.
    /// </summary>
    public interface IPrintable
    {
        bool IsPrintable { get; }

        string Title { get; set; }

        string ItemName { get; set; }

        string Text { get; }

        string UnitText { get; }
    }
}
