/*
 * Holds ItemValueResult objects keyed by their Name, answers whether a named result carries a
 * value, and prints them as "name = value" lines.
 */
using System;
using System.Text;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
  public class ItemValueResultCollection : KeyedCollection<string, ItemValueResult>, IDisposable
  {
    protected override string GetKeyForItem(ItemValueResult item)
    {
      return item.Name;
    }

    /// <summary>
    /// Checks if the item exist and if its value is valid
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool HasValidValue(string name)
    {
      // Contains is checked first because the indexer throws KeyNotFoundException for an unknown
      // name; an item that is present but has a null Value still returns false.
      if (Contains(name))
      {
        if (this[name] != null)
        {
          if (this[name].Value != null)
          {
            return true;
          }
        }
      }
      return false;
    }

    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();

      foreach (ItemValueResult result in this)
      {
        builder.Append(result.Name);
        builder.Append(" = ");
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
        // Disposal only empties the collection and leaves each result undisposed.
        this.ClearItems();
      }
    }

    #endregion



  }
}
