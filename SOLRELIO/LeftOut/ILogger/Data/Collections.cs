using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using SOLRELIO.Common;

namespace SOLRELIO.Data
{
    #region Collections

    /// <summary>
    /// A list of items.
    /// </summary>
    public class ItemCollection : System.Collections.ObjectModel.KeyedCollection<string,Item>,IDisposable
    {        
        /// <summary>
        /// Items are keyed by Name, so Add throws ArgumentException for a second item with the same
        /// name.
        /// </summary>
        protected override string GetKeyForItem(Item item)
        {
            return item.Name;
        }
        public override string ToString()
        {
            return string.Join(", ", this);
        }
        /// <summary>
        /// Add a list of items into the item list
        /// </summary>
        public void AddItems(params string[] items)
        {
            foreach (string item in items)
            {
                this.Add(new Item(item));
            }
        }
        /// <summary>
        /// Function for getting the index of the item whose name matches
        /// </summary>
        public int IndexOf(string name)
        {
            for (int ii = 0; ii < this.Count; ii++)
            {
                if (Items[ii].Name == name)
                {
                    return ii;
                }
            }
            return -1;
        }
        /// <summary>
        /// Snapshot copy, so later changes to the collection do not affect the returned array.
        /// </summary>
        public Item[] ToArray()
		{
			return Enumerable.ToArray(this);
        }        
        #region IDisposable Members               

        /// <summary>
        /// Only empties the collection. The items themselves are not disposed.
        /// </summary>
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
            return;
        }

        #endregion
    }

    #endregion
 /// <summary>
    ///  DPI Common object to Support The Collections and Unit Tests.
    /// </summary>
    public class ItemResult : Item
    {
        private object _result;
        /// <summary>
        /// The item Result of the item.
        /// </summary>
        public object Result
        {
            get { return _result; }
            set { _result = value; OnPropertyChanged("Result"); }
        }

        private string m_DiagnosticInfo;
        private StatusCode m_StatusCode;
        public ItemResult()
        {
        }
        public ItemResult(ItemIdentifier item) : base(item)
        {
        }

        /// <summary>
        /// The integer is cast straight to StatusCode without a range check.
        /// </summary>
        public ItemResult(ItemIdentifier item, int statusCode) : base(item)
        {
            StatusCode = (StatusCode)statusCode;
        }
        
        public ItemResult(Item item) : base(item)
        {
        }

        public ItemResult(Item item,int statusCode) : base(item)
        {
            StatusCode = (StatusCode)statusCode;
        }

        /// <summary>
        /// Copies status and diagnostics from the source. Result is not copied here, and a null
        /// source leaves both at their defaults.
        /// </summary>
        public ItemResult(ItemResult item) : base(item)
        {
            if (item != null)
            {
                m_StatusCode = item.StatusCode;
                DiagnosticInfo = item.DiagnosticInfo;
            }
        }

        /// <summary>
        /// The diagnostic info for the operation.
        /// </summary>
        public string DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set { m_DiagnosticInfo = value; }
        }

        /// <summary>
        /// The item is to denote if the Operation is Success or Not.
        /// </summary>
        public StatusCode StatusCode
        {
            get { return m_StatusCode; }
            set { m_StatusCode = value; }
        }
       
    }

    /// <summary>
    /// Collection of Item Result
    /// </summary>
    public class ItemResultCollection : System.Collections.ObjectModel.KeyedCollection<string, ItemResult>
    {
        /// <summary>
        /// Keyed by Name like ItemCollection, so result names must be unique within one collection.
        /// </summary>
        protected override string GetKeyForItem(ItemResult item)
        {
            return item.Name;
        }

        /// <summary>
        /// Creates the string representation of the ItemResultCollection.
        /// </summary>
        /// <returns>The string representing the collection.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (ItemResult itemResult in this)
            {
                builder.Append(itemResult.Name);
                builder.AppendLine();
            }
            return builder.ToString();
        }

        /// <summary>
        /// The array is an ItemResult[] seen as Item[]. Storing a plain Item into it throws
        /// ArrayTypeMismatchException.
        /// </summary>
        public Item[] ToArray()
        {
            return Enumerable.ToArray(this);
        }
    }

}
