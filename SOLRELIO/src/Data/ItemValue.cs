using System;

namespace SOLRELIO.Data
{
  /// <summary>
  /// Adds a value, quality and timestamp flags, a unit and a label to an identifier.
  /// </summary>
  public class ItemValue :  ItemIdentifier
  {
    #region Members

    Object m_Value = null;
    Boolean m_QualitySpecified = false;
    /// <summary>
    /// MinValue stands for no timestamp; TimestampSpecified tells whether Timestamp holds a real
    /// value.
    /// </summary>
    DateTime m_Timestamp = DateTime.MinValue;
    Boolean m_TimestampSpecified = false;

    #endregion

    #region Properties
    //
    // Summary:
    //     Gets or sets the value of the item. Can be null if the value is not known.
    //
    // Returns:
    //     The value of the item.
    public object Value
    {
      get { return m_Value; }
      set { m_Value = value; }
    }

    //
    // Summary:
    //     Gets a flag that indicates whether the item has a quality.
    //
    // Returns:
    //     True if the item if the item has a quality.
    public bool QualitySpecified
    {
      get { return m_QualitySpecified; }
      set { m_QualitySpecified = value; }
    }

    //
    // Summary:
    //     Gets the timestamp
    //
    // Returns:
    //     Timestamp
    public DateTime Timestamp
    {
      get { return m_Timestamp; }
      set { m_Timestamp = value; }
    }

    //
    // Summary:
    //     Gets a flag that indicates whether the item has a timestamp.
    //
    // Returns:
    //     True if the item if the item has a timestamp.
    public bool TimestampSpecified
    {
      get { return m_TimestampSpecified; }
      set { m_TimestampSpecified = value; }
    }

    private string _unit = string.Empty;

    /// <summary>
    /// Gets or sets the unit expected
    /// </summary>
    public string Unit
    {
      get { return _unit; }
      set { _unit = value; }
    }

    private string _label = string.Empty;

    /// <summary>
    /// Gets or sets the label to display in all cases when variable is shown
    /// </summary>
    public string Label
    {
      get { return _label; }
      set { _label = value; }
    }

    #endregion

    #region Constructors
    /// <summary>
    /// Instantiates a new object
    /// </summary>
    public ItemValue()
    {
    }

    /// <summary>
    /// Initializes a new instance of a ItemValue
    /// </summary>
    /// <param name="item">Contains the name</param>
    public ItemValue(ItemIdentifier item)
    {
      // Copies only the identifier fields; value, flags, unit and label keep their defaults. A
      // null item leaves everything empty.
      if (item != null)
      {
        this.Name = item.Name;
        this.ItemPath = item.ItemPath;
        this.ClientHandle = item.ClientHandle;
        this.ServerHandle = item.ServerHandle;
      }
    }

    //
    // Summary:
    //     Constructs a new ItemValue object with the specified parameters.
    //
    // Parameters:
    //   itemName:
    //     The name of the new ItemValue object.
    public ItemValue(String itemName)
      : base(itemName)
    {
    }

    /// <summary>
    /// Initializes a new instance of a ItemValue
    /// </summary>
    /// <param name="itemName">Contains the name</param>
    /// <param name="value">Value</param>
    public ItemValue(string itemName, object value)
      : base(itemName)
    {
      this.Value = value;
    }

    /// <summary>
    /// Initializes a new instance of a ItemValue
    /// </summary>
    /// <param name="item">Contains the values</param>
    public ItemValue(ItemValue item)
      : base(item)
    {
      // Unit and Label are not copied, so a copy made this way starts with empty strings for both.
      if (item != null)
      {
        this.Value = item.Value;
        this.QualitySpecified = item.QualitySpecified;
        this.Timestamp = item.Timestamp;
        this.TimestampSpecified = item.TimestampSpecified;              
      }
    }

    #endregion

    #region ICloneable Members

    public override object Clone()
    {
      // MemberwiseClone already copies Value, so the next line assigns the same reference again
      // and the value object is shared, not duplicated.
      ItemValue copyItem = (ItemValue)this.MemberwiseClone();
      copyItem.Value = this.Value;
      return copyItem;
    }
    #endregion

    public override string ToString()
    {
      // The name and value are joined with no separator, e.g. name "P" and value 5 give "P5".
      return Name + ((Value == null) ? "Null" : Value.ToString());
    }
  }

  /// <summary>
  /// An object used to read or write a value and its quality.
  /// </summary>
  public class ItemValueResult : ItemValue
  {
    #region Constructors

    public ItemValueResult()
    {
      // Only the parameterless constructor sets the status explicitly; the others depend on the
      // field initializer, which is also Good.
      this.StatusCode = (Common.StatusCode)Common.StatusCodes.Good;
    }

    //
    // Summary:
    //     Constructs a new ItemValueResult object with the specified parameters.
    //
    // Parameters:
    //   item:
    //     The item identifier portion of the new ItemValueResult object.
    public ItemValueResult(ItemIdentifier item)
      : base(item)
    { }

    public ItemValueResult(string name)
      : base(new ItemIdentifier(name))
    { }

    /// <summary>
    /// Initializes a new instance of an ItemValueResult
    /// </summary>
    /// <param name="item">Contains Value, Quality, TimeStamp</param>
    public ItemValueResult(ItemValue item)
      : base(item)
    { }

    //
    // Summary:
    //     Constructs a new ItemValueResult object with the specified parameters.
    //
    // Parameters:
    //   item:
    //     The object that is to be cloned.
    public ItemValueResult(ItemValueResult item)
      : base(item)
    {
      if (item != null)
      {
        // Copies the status and diagnostics on top of the value fields that the base constructor
        // copies.
        this.StatusCode = item.StatusCode;
        this.DiagnosticInfo = item.DiagnosticInfo;                          
      }
    }

    //
    // Summary:
    //     Constructs a new ItemValueResult object with the specified parameters.
    //
    // Parameters:
    //   itemName:
    //     The item name portion of the new ItemValueResult object.
    public ItemValueResult(string itemName, int statusCode)
      : base(itemName)
    {
      // The integer is cast straight to a StatusCode, with no check that it is a known code.
      this.StatusCode = (Common.StatusCode)statusCode;
    }

    //
    // Summary:
    //     Constructs a new ItemValueResult object with the specified parameters.
    //
    // Parameters:
    //   itemName:
    //     The item name portion of the new ItemValueResult object.
    //
    //   statusCode:
    //     The status code portion of the new ItemValueResult object.
    public ItemValueResult(string itemName, int statusCode, Common.DiagnosticInfo diagnosticInfo)
      : base(itemName)
    {
      this.StatusCode = (Common.StatusCode)statusCode;
      this.m_DiagnosticInfo = diagnosticInfo;
    }

    //
    // Summary:
    //     Constructs a new ItemValueResult object with the specified parameters.
    //
    // Parameters:
    //   item:
    //     The item identifier portion of the new ItemValueResult object.
    //
    //   statusCode:
    //     The status code portion of the new ItemValueResult object.
    public ItemValueResult(ItemIdentifier item, int statusCode)
      : base(item)
    {
      this.StatusCode = (Common.StatusCode)statusCode;
    }

    //
    // Summary:
    //     Constructs a new ItemValueResult object with the specified parameters.
    //
    // Parameters:
    //   item:
    //     The item identifier portion of the new ItemValueResult object.
    //
    //   statusCode:
    //     The status code portion of the new ItemValueResult object.

    public ItemValueResult(ItemIdentifier item, int statusCode, Common.DiagnosticInfo diagnosticInfo)
      : base(item)
    {
      this.StatusCode = (Common.StatusCode)statusCode;
      this.m_DiagnosticInfo = diagnosticInfo;
    }
    #endregion

    #region Properties

    private Common.StatusCode m_StatusCode = new Common.StatusCode(Common.StatusCodes.Good);

    //
    // Summary:
    //     Gets or sets the error associated with the item.
    //
    // Returns:
    //     The error associated with the item.
    public Common.StatusCode StatusCode
    {
      get { return m_StatusCode; }
      set { m_StatusCode = value; }
    }

    /// <summary>
    /// Gets or sets the diagnositc information if it is available.
    /// </summary>
    /// <value>The diagnostic info.</value>
    public Common.DiagnosticInfo DiagnosticInfo
    {
      get { return m_DiagnosticInfo; }
      set { m_DiagnosticInfo = value; }
    }

    private Common.DiagnosticInfo m_DiagnosticInfo = null;

    #endregion

    #region Methods
    /// <summary>
    /// Determines whether this instance is success.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is success; otherwise, <c>false</c>.
    /// </returns>
    public bool IsSuccess()
    {
      // Success depends only on StatusCode being good; a null Value still counts as success.
      if (Common.StatusCode.IsGood(this.StatusCode))
      {
        return true;
      }
      return false;
    }

    #endregion

    public override string ToString()
    {
      // Unlike ItemValue.ToString, this puts " = " between the name and the value.
      return Name + " = " + ((Value == null) ? "Null" : Value.ToString());
    }
    

  }
}
