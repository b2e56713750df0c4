/*
 * Holds ItemValue objects keyed by their Name, so lookups by name go through the KeyedCollection
 * dictionary, and adding a second item with the same name throws.
 */
using System;
using System.Text;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using System.Collections.ObjectModel;


namespace SOLRELIO.Data
{
  public class ItemValueCollection : KeyedCollection<string, ItemValue>, IDisposable
  {
    protected override string GetKeyForItem(ItemValue item)
    {
      return item.Name;
    }

    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();

      foreach (ItemValue result in this)
      {
        builder.Append(result.Name);
        builder.Append(" = ");
        // A null Value is written as the word Null, so each line still shows every item's name.
        if (result.Value == null)
        {
          builder.Append(" Null ");
        }
        else
        {
          builder.Append(result.Value.ToString());
        }
        builder.AppendLine();
      }

      return builder.ToString();
    }

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Disposing only empties the collection; the ItemValue objects themselves are not
        // disposed.
        this.ClearItems();
      }
    }

    #endregion



  }
}
