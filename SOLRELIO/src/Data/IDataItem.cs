namespace SOLRELIO.Data
{
    /// <summary>
    /// An item bound to a widget; items are kept by name.
    /// </summary>
    public interface IDataItem
    {
        string Name { get; }

        string Text { get; set; }

        object UserValue { get; set; }
    }
}
