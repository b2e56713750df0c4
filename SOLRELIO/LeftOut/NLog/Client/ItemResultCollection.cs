using System.Collections.ObjectModel;
using System.Text;

namespace SOLRELIO.Client
{
   /// <summary>
   /// Collection of read item results.
   /// </summary>
   public class ItemResultCollection : KeyedCollection<string, ItemResult>
   {
      #region Methods
      /// <summary>
      /// Extract keys for the keyed collection.
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      protected override string GetKeyForItem(ItemResult item)
      {
         return item.Name;
      }

      public override string  ToString()
      {
          StringBuilder sb = new StringBuilder();
          // Each name is followed by a line break, so "A" and "B" give "A\r\nB\r\n" on Windows.
          foreach (ItemResult item in this.Items)
          {
              sb.Append(item.Name);
              sb.AppendLine();
          }
          return sb.ToString();
      }
      #endregion
   }
}
