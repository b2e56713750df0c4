/*
 * Carries an item together with a result value, a status code and diagnostic text. Setting Result
 * raises a Result property change; the other properties raise none. Constructors taking an int
 * cast it to StatusCode. The copy constructor also copies status and diagnostic text when given a
 * non-null source, and the rest leave the status at its default.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class ItemResult : Item
    {
        private object _result;

        public object Result
        {
            get { return _result; }
            set
            {
                _result = value;
                OnPropertyChanged("Result");
            }
        }

        public ItemResult()
        {
        }

        public ItemResult(ItemIdentifier item) : base(item) { }

        public ItemResult(ItemIdentifier item, int statusCode) : base(item) { StatusCode = (StatusCode)statusCode; }

        public ItemResult(Item item) : base(item) { }

        public ItemResult(Item item, int statusCode) :base(item) {StatusCode = (StatusCode)statusCode;}

        public ItemResult(ItemResult item) : base(item) {
            if (item != null)
            {
                m_StatusCode = item.StatusCode;
                DiagnosticInfo = item.DiagnosticInfo;
            } 
        }

        #region private
        private string m_DiagnosticInfo;
        private StatusCode m_StatusCode;
        #endregion

        #region public

        public string DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set { m_DiagnosticInfo = value; }
        }

        public StatusCode StatusCode
        {
            get { return m_StatusCode; }
            set { m_StatusCode = value; }
        }
        #endregion
    }
}
