/*
 * Two keyed collections, one of ItemValueResult and one of ItemValue, both looked up by item Name.
 * Each prints its items as name = value lines, and Dispose only empties the collection. The result
 * collection adds a check for whether a named entry holds a value.
 */
using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
    public class ItemValueResultCollection : KeyedCollection<string, ItemValueResult>, IDisposable
    {
        /// <summary>
        /// The key is read from Name when an item is added, so a second item with the same name
        /// makes Add throw.
        /// </summary>
        protected override string GetKeyForItem(ItemValueResult item)
        {
            return item.Name;
        }

        /// <summary>
        /// Returns true only when the name is present, the stored entry is non-null and its Value
        /// is non-null; a missing name gives false instead of throwing.
        /// </summary>
        public bool HasValidValue(string name)
        {
            if (this.Contains(name) && this[name] != null && this[name].Value != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes one line per item in insertion order, for example Flow = 3.5; a null value
        /// appears as Null padded with spaces.
        /// </summary>
        override public string ToString()
        {
            var reVal = new System.Text.StringBuilder();

            foreach (var item in this)
            {
                reVal.Append(item.Name);
                reVal.Append(" = ");
                if (item.Value == null)
                {
                    reVal.Append(" Null ");
                }
                else
                {
                    reVal.Append(item.Value.ToString());
                }
                reVal.AppendLine();
            }
            return reVal.ToString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does any work, and it removes all items through ClearItems.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
                this.ClearItems();
        }
    }

    public class ItemValueCollection : KeyedCollection<string, ItemValue>, IDisposable
    {
        protected override string GetKeyForItem(ItemValue item)
        {
            return item.Name;
        }

        /// <summary>
        /// Uses the same line format as the result collection's ToString.
        /// </summary>
        override public string ToString()
        {
            var reVal = new System.Text.StringBuilder();

            foreach (var item in this)
            {
                reVal.Append(item.Name);
                reVal.Append(" = ");
                if (item.Value == null)
                {
                    reVal.Append(" Null ");
                }
                else
                {
                    reVal.Append(item.Value.ToString());
                }
                reVal.AppendLine();
            }
            return reVal.ToString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
                this.ClearItems();
        }
    }
}
