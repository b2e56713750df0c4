/*
 * Keeps items in insertion order and indexable by name, using each item's Name as its key; as in
 * any KeyedCollection, adding a second item with an existing name throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.Data
{
  [Serializable]	
  public class ItemCollection : KeyedCollection<string, Item>, IDisposable
  {
    protected override string GetKeyForItem(Item item)
    {
      return item.Name;
    }

    /// <summary>
    /// Names joined by comma and space, for example "A, B"; empty when there are no items.
    /// </summary>
    public override string ToString()
    {
      List<string> names = new List<string>();
      foreach (Item item in this)
      {
        names.Add(item.Name);
      }
      return string.Join(", ", names.ToArray());
    }

    /// <summary>
    /// Adds one item per name in order; a duplicate name stops the loop with the earlier names
    /// already added.
    /// </summary>
    public void AddItems(params string[] items)
    {
      foreach (string item in items)
      {
        this.Add(new Item(item));
      }
    }


    /// <summary>
    /// Linear scan by exact name; returns -1 when absent.
    /// </summary>
    public int IndexOf(string name)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i].Name == name)
        {
          return i;
        }
      }
      return -1;
    }

    public Item[] ToArray()
    {
        Item[] array = new Item[Count];
        CopyTo(array, 0);
        return array;
    }

    #region IDisposable Members
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposable)
    {
      if (disposable)
      {        
        this.ClearItems();
      }
    }
    #endregion
  }
}
