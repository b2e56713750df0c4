using System;
using System.ComponentModel;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Representation of items requested. This item includes the qualifications item of Item Identifier 
    /// </summary>
    public class ItemIdentifier : ICloneable, INotifyPropertyChanged, IDisposable
    {
        private string m_ItemName;
        private string m_ItemPath;
        private object m_ClientHandle;
        private object m_ServerHandle;

        public string Name
        {
            get { return m_ItemName; }
            set { m_ItemName = value; }
        }

        public string ItemPath
        {
            get { return m_ItemPath; }
            set { m_ItemPath = value; }
        }

        public object ClientHandle
        {
            get { return m_ClientHandle; }
            set { m_ClientHandle = value; }
        }

        public object ServerHandle
        {
            get { return m_ServerHandle; }
            set { m_ServerHandle = value; }
        }

        /// <summary>
        /// Joins name and path with CRLF, writing null parts as the text "null". Example: name "A"
        /// with no path gives "A\r\nnull".
        /// </summary>
        public String Key
        {
            get
            {
                return new System.Text.StringBuilder(64)
                    .Append(Name == null ? "null" : Name)
                    .Append("\r\n")
                    .Append(ItemPath == null ? "null" : ItemPath)
                    .ToString();
            }
        }

        /// <summary>
        /// Creates a new instance of the ItemIdentifier class.
        /// </summary>        
        public ItemIdentifier()
        {
        }

        /// <summary>
        /// Creates a new instance of the ItemIdentifier class.
        /// </summary>
        /// <param name="itemName">The item Name for the item identifier.</param>
        public ItemIdentifier(string itemName)
        {
            // The path is set to null explicitly, so Key shows "null" for it.
            ItemPath = null;
            Name = itemName;
        }

        /// <summary>
        /// Creates a new instance of the ItemIdentifier class.
        /// </summary> 
        /// <param name="itemPath">The item path for the item identifier.</param>
        /// <param name="itemName">The item Name for the item identifier.</param>               
        public ItemIdentifier(string itemPath, string itemName)
        {
            ItemPath = itemPath;            
            Name = itemName;
        }

        /// <summary>
        /// Creates a new instance of the ItemIdentifier class. (Copy constructor)
        /// </summary>       
        /// <param name="itemID">The item identifier object 
        /// to be copied.</param>
        public ItemIdentifier(ItemIdentifier itemID)
        {
            // A null source leaves every field at null.
            if (itemID != null)
            {
                ItemPath = itemID.ItemPath;
                Name = itemID.Name;
                ClientHandle = itemID.ClientHandle;
                ServerHandle = itemID.ServerHandle;
            }
        }

        /// <summary>
        /// Shallow copy. Handles are shared, and so is the PropertyChanged delegate field, so the
        /// clone notifies the same subscribers.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        #region members

        /// <summary>
        /// Subscribers are stored in a protected field so derived classes can raise the event
        /// through OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { _PropertyChanged += value; } remove { _PropertyChanged -= value; } }
        protected PropertyChangedEventHandler _PropertyChanged;

        #endregion

        #region protected methods

        /// <summary>
        /// Setters in this class do not call this. Derived classes raise it for their own
        /// properties, as ItemResult does for Result.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here so derived classes can release their own resources by overriding it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
