using SOLRELIO.Common;

namespace SOLRELIO.Client
{
   /// <summary>
   /// Representation of read item result.
   /// </summary>
   public class ItemResult : Item
   {
      #region Members

      private object _result;

      private string m_DiagnosticInfo;

      private StatusCode m_StatusCode;

      #endregion
      #region Properties
      /// <summary>
      /// Property for the result.
      /// </summary>
      public object Result
      {
          get
          {
              return _result;
          }
          set
          {
              _result = value;
              // Only Result raises PropertyChanged. StatusCode and DiagnosticInfo change without
              // notification.
              OnPropertyChanged("Result");
          }
      }
      #endregion
      #region Construction
      /// <summary>
      /// Initializes a new instance of the <see cref="ItemResult"/> class with default settings.
      /// </summary>
      public ItemResult()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemResult"/> class.
      /// </summary>
      /// <param name="item">The item.</param>
      public ItemResult(ItemIdentifier item)
         : base(item)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemResult"/> class.
      /// </summary>
      /// <param name="item">The item.</param>
      /// <param name="statusCode">The status code.</param>
      public ItemResult(ItemIdentifier item, int statusCode)
         : base(item)
      {
         // The integer is cast to StatusCode with no range check.
         StatusCode = (StatusCode)statusCode;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemResult"/> class.
      /// </summary>
      /// <param name="item">The item.</param>
      public ItemResult(Item item)
         : base(item)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemResult"/> class.
      /// </summary>
      /// <param name="item">The item.</param>
      /// <param name="statusCode">The status code.</param>
      public ItemResult(Item item, int statusCode)
         : base(item)
      {
         StatusCode = (StatusCode)statusCode;
      }

      /// <summary>
      /// Copy constructor.
      /// </summary>
      /// <param name="item">The item to construct from.</param>
      public ItemResult(ItemResult item)
         : base(item)
      {
         // Only status and diagnostic info are copied here. Result is not copied, and a null
         // source leaves both at their defaults.
         if (item != null)
         {
            m_StatusCode = item.StatusCode;
            DiagnosticInfo = item.DiagnosticInfo;
         }
      }
      #endregion
      #region Properties

      /// <summary>
      /// Gets or sets the diagnostic info.
      /// </summary>
      /// <value>The diagnostic info.</value>
      public string DiagnosticInfo
      {
         get
         {
            return m_DiagnosticInfo;
         }
         set
         {
            m_DiagnosticInfo = value;
         }
      }

      /// <summary>
      /// Gets or sets the error.
      /// </summary>
      /// <value>The error.</value>
      public StatusCode StatusCode
      {
         get
         {
            return m_StatusCode;
         }
         set
         {
            m_StatusCode = value;
         }
      }
      #endregion
   }
}
