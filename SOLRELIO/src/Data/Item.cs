namespace SOLRELIO.Data
{
    /// <summary>
    /// An item to read from the device, identified by its name.
    /// </summary>
    public class Item : ItemIdentifier
    {
        public Item()
        {
        }

        public Item(string itemName)
            : base(itemName)
        {
        }

        public Item(ItemIdentifier itemIdentifier)
            : base(itemIdentifier)
        {
        }
    }
}
