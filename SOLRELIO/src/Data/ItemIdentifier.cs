using System;
using System.Text;
using System.ComponentModel;

namespace SOLRELIO.Data
{
  /// <summary>
  /// Specifies a data element by server-id or name.
  /// </summary>
  public class ItemIdentifier : ICloneable, INotifyPropertyChanged, IDisposable
  {
    #region Member Variables

    private String m_ItemName = null;
    private String m_ItemPath = null;

    private Object m_ClientHandle = null;
    private Object m_ServerHandle = null;

    protected PropertyChangedEventHandler _PropertyChanged;

    #endregion

    #region Properties
    /// <summary>
    /// ItemName
    /// </summary>
    public String Name
    {
      get { return m_ItemName; }
      set { m_ItemName = value; }
    }

    /// <summary>
    /// ItemPath
    /// </summary>
    public String ItemPath
    {
      get { return m_ItemPath; }
      set { m_ItemPath = value; }
    }

    //
    // Summary:
    //     Gets or sets a client specified handle for the item.
    //
    // Returns:
    //     The client specified handle.
    public Object ClientHandle
    {
      get { return m_ClientHandle; }
      set { m_ClientHandle = value; }
    }

    //
    // Summary:
    //     Gets or sets a server specified handle for the item.
    //
    // Returns:
    //     The server specified handle.
    public Object ServerHandle
    {
      get { return m_ServerHandle; }
      set { m_ServerHandle = value; }
    }

    /// <summary>
    /// Combines name and path with a CRLF between them, using the text "null" for a missing part,
    /// e.g. name "A" and no path give "A\r\nnull".
    /// </summary>
    public string Key
    {
      get
      {
        StringBuilder keyBuilder = new StringBuilder(64);
        keyBuilder.Append(Name == null ? "null" : Name).Append("\r\n").Append(ItemPath == null ? "null" : ItemPath);
        return keyBuilder.ToString();
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Leaves name, path and both handles null.
    /// </summary>
    public ItemIdentifier()
    {
    }

    //
    // Summary:
    //     Constructs a new ItemIdentifier object with the specified parameters.
    //
    // Parameters:
    //   itemName:
    //     The name of the new ItemIdentifier object.
    public ItemIdentifier(String itemName)
    {
      // A single-name identifier always starts with a null path.
      this.ItemPath = null;
      this.Name = itemName;
    }

    //
    // Summary:
    //     Constructs a new ItemIdentifier object with the specified parameters.
    //
    // Parameters:
    //   itemPath:
    //     The item path of the new ItemIdentifier
    //     object.
    //
    //   itemName:
    //     The name of the new ItemIdentifier object.
    public ItemIdentifier(String itemPath, String itemName)
    {
      this.ItemPath = itemPath;
      this.Name = itemName;
    }

    //
    // Summary:
    //     Constructs a new ItemIdentifier object with the specified parameters.
    //
    // Parameters:
    //   itemID:
    //     The specified item ID.
    public ItemIdentifier(ItemIdentifier itemID)
    {
      // A null source yields an empty identifier instead of throwing.
      if (itemID != null)
      {
        this.ItemPath = itemID.ItemPath;
        this.Name = itemID.Name;
        this.ClientHandle = itemID.ClientHandle;
        this.ServerHandle = itemID.ServerHandle;
      }
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// A Clone Method to make exact copy of the object
    /// </summary>
    /// <returns>Copy of an Object</returns>
    public virtual object Clone()
    {
      // This is a shallow copy, so the handles refer to the same objects as the source.
      return MemberwiseClone();
    }

    #endregion

    #region INotifyPropertyChanged
    /// <summary>
    /// The backing delegate is protected so that derived classes can raise the event through
    /// OnPropertyChanged.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add { _PropertyChanged += value; }
      remove { _PropertyChanged -= value; }
    }

    protected void OnPropertyChanged(String info)
    {
      // With no subscribers nothing is raised.
      if (_PropertyChanged != null)
      {
        _PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// There are no resources to release here; derived classes may override this.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    { }

    #endregion
  }
}
