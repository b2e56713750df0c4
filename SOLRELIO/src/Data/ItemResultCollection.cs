using System.Text;
using SOLRELIO.Configuration;
using System.Collections.ObjectModel;


namespace SOLRELIO.Data
{
  /// <summary>
  /// Items are keyed by Name, so two results with the same name cannot both be added, and a null
  /// Name cannot be used as a key.
  /// </summary>
  public class ItemResultCollection : KeyedCollection<string,ItemResult>  
  {
    protected override string GetKeyForItem(ItemResult item)
    {
      return  item.Name;
    }
  
    /// <summary>
    /// Lists one name per line, each followed by a line break, so an empty collection gives an
    /// empty string.
    /// </summary>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();

      foreach (ItemResult result in this)
      {
        builder.Append(result.Name);
        builder.AppendLine();
      }

      return builder.ToString();
    }

    //
    // Summary:
    //     Converts a collection of items to an array of items.
    //
    // Returns:
    //     An array of ItemResult objects.
    public ItemResult[] ToArray()
    {
      ItemResult[] array = new ItemResult[Count];
      CopyTo(array, 0);
      return array;
    }
  }
}
