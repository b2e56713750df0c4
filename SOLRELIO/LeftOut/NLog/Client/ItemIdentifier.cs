using System;
using System.ComponentModel;

namespace SOLRELIO.Client
{
   /// <summary>
   /// Item Identifier Class.
   /// </summary>
   public class ItemIdentifier : ICloneable , INotifyPropertyChanged , IDisposable
   {
      #region Members
      private string m_ItemName;

      private string m_ItemPath;

      private object m_ClientHandle;

      private object m_ServerHandle;

       /// <summary>
       /// INotifyPropertyChanged implementation
       /// </summary>
       protected PropertyChangedEventHandler _PropertyChanged;

      #endregion
      #region Properties
      /// <summary>
      /// Gets or sets the Name.
      /// </summary>
      /// <value>Name.</value>
      public string Name
      {
         get
         {
            return m_ItemName;
         }

         set
         {
            m_ItemName = value;
         }
      }

      /// <summary>
      /// Gets or sets the itemPath.
      /// </summary>
      /// <value>The item path.</value>
      public string ItemPath
      {
         get
         {
            return m_ItemPath;
         }

         set
         {
            m_ItemPath = value;
         }
      }

      /// <summary>
      /// Gets or sets the client handle.
      /// </summary>
      /// <value>Client Handle</value>
      public object ClientHandle
      {
         set
         {
            m_ClientHandle = value;
         }

         get
         {
            return m_ClientHandle;
         }
      }

      /// <summary>
      /// Gets or sets the server handle.
      /// </summary>
      /// <value>Server Handle</value>
      public object ServerHandle
      {
         get
         {
            return m_ServerHandle;
         }

         set
         {
            m_ServerHandle = value;
         }
      }

      /// <summary>
      /// Hash key used for optimizing collections of ItemIdentifiers.
      /// </summary>
      public string Key
      {
         get
         {
            // Name and ItemPath are joined by CRLF, and "null" is written for a missing part. For
            // example, Name "Flow" with no path gives "Flow\r\nnull". A name that is literally
            // "null" therefore produces the same key as a missing name.
            return new System.Text.StringBuilder(64).Append(Name == null ? "null" : Name).Append("\r\n").
            Append(ItemPath == null ? "null" : ItemPath).
            ToString();
         }
      }
      #endregion
      #region Construction

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemIdentifier"/> class with default settings.
      /// </summary>
      public ItemIdentifier()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemIdentifier"/> class.
      /// </summary>
      /// <param name="itemName">Name of the item.</param>
      public ItemIdentifier(string itemName)
      {
         ItemPath = null;
         Name = itemName;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemIdentifier"/> class.
      /// </summary>
      /// <param name="itemPath">The item path.</param>
      /// <param name="itemName">Name of the item.</param>
      public ItemIdentifier(string itemPath, string itemName)
      {
         ItemPath = itemPath;
         Name = itemName;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemIdentifier"/> class from another identifier.
      /// </summary>
      /// <param name="itemID">The item id.</param>
      public ItemIdentifier(ItemIdentifier itemID)
      {
         // A null source leaves every field null instead of throwing.
         if (itemID != null)
         {
            ItemPath = itemID.ItemPath;
            Name = itemID.Name;
            ClientHandle = itemID.ClientHandle;
            ServerHandle = itemID.ServerHandle;
         }
      }
      #endregion
      #region ICloneable Members 

      /// <summary>
      /// Creates a deep copy of the current instance.
      /// </summary>
      /// <returns>
      /// A new <see cref="T:System.Object"/> that is a copy of the <see cref="T:System.Object"/> 
      /// instance and its complete object graph.
      /// </returns>
      public virtual object Clone()
      {
         // MemberwiseClone copies fields one level deep. The client and server handles are shared
         // references, and the clone also shares the handlers held in _PropertyChanged.
         return MemberwiseClone();
      }
      #endregion

      #region IDisposable
      /// <summary>
      /// Dispose the base class resources
      /// </summary>
      public void Dispose()
      {
          // Dispose(bool) does nothing at this level. Derived classes release their own resources
          // by overriding it.
          Dispose(true);
          GC.SuppressFinalize(this);
      }

       /// <summary>
       /// Releases the resources held by this instance.
       /// </summary>
       /// <param name="disposing">A flag signifies to dispose the object.</param>
       protected virtual void Dispose(Boolean disposing)
       {
       }
        #endregion

      #region INotifyPropertyChanged implementation

      /// <summary>
      /// The event containing property that has been changed.
      /// </summary>
       public event PropertyChangedEventHandler PropertyChanged
       {
           add
           {
               // Handlers are kept in the protected _PropertyChanged field, so derived classes can
               // reach them directly. Delegate.Combine and Delegate.Remove give the usual add and
               // remove behaviour for events.
               _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
           }
           remove
           {
               _PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
           }
       }

       /// <summary>
       /// Raises the notification when a change has occurred.
       /// </summary>
       /// <param name="info"></param>
       protected void OnPropertyChanged(String info)
       {
           // Nothing is raised when no handler is attached.
           if (_PropertyChanged != null)
           {
               _PropertyChanged(this, new PropertyChangedEventArgs(info));
           }
       }
       #endregion
   }
}
