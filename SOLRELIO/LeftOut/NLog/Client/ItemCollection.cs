using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLRELIO.Client
{
   /// <summary>
   /// Collection of read items.
   /// </summary>
   [Serializable()]
   public class ItemCollection : KeyedCollection<string, Item>, IDisposable
   {
      #region Methods

      /// <summary>
      /// Extract keys for the keyed collection.
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      protected override string GetKeyForItem(Item item)
      {
         // Items are keyed by Name, so adding a second item with the same name throws
         // ArgumentException.
         return item.Name;
      }

      #endregion
      #region OverRidden Mehtods

      public override string ToString()
      {
         // For example, items "A" and "B" give "A, B". An empty collection gives an empty string.
         return string.Join(", ", this.Select(item => item.Name));
      }

      #endregion

      #region Methods
      /// <summary>
      /// Adds the items into the current collection, for multiple tags.
      /// </summary>
      /// <param name="items">Contains the Array of strings that is to be added.</param>
      public void AddItems(params string[] items)
      {
          // A duplicate name throws partway through, and the names added before it stay in the
          // collection.
          foreach (String item in items)
          {
              this.Add(new Item(item));
          }
      }
      
      public int IndexOf(string name)
      {
          // This is a linear search by position that returns -1 when the name is absent.
          // Contains(name) uses the key lookup instead.
          for (int i = 0; i < this.Count; i++)
          {
              if (this[i].Name == name)
              {
                  return i;
              }
          }

          return -1;
      }

      public void Dispose()
      {
          Dispose(true);
          GC.SuppressFinalize(this);  
      }

      void Dispose(Boolean disposable)
      {
          if (disposable)
          {
              // Disposal only empties the collection. The items themselves are not disposed.
              this.ClearItems();
          }
      }
      #endregion
   }
}
