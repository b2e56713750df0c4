using System;
using System.ComponentModel;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Client
{
    /// <summary>
    /// One entry of an enumerated data item: the item's Name, the Value the device uses and the
    /// Text shown. Items are equal when their names are equal, so an enumeration holds each name
    /// once.
    /// </summary>
    public class EnumItem : INotifyPropertyChanged, IDisposable
    {
        #region Private Variables

        private string _Name;
        private object _Value;
        private string _Text;
        private bool _Visible = true;
        protected ILogger _Log;

        #endregion

        #region Constructors

        /// <summary>
        /// An item whose text is its name.
        /// </summary>
        public EnumItem(string name, object value, ILogger logger)
            : this(name, value, name, logger)
        {
        }

        public EnumItem(string name, object value, string text, ILogger logger)
        {
            _Name = name;
            _Value = value;
            _Text = text;
            _Log = logger;
        }
        #endregion

        #region Public Accessors

        public string Name
        {
            get { return _Name; }
        }

        public object Value
        {
            get { return _Value; }
        }

        public string Text
        {
            get { return _Text; }
        }

        /// <summary>
        /// Hidden items stay in the enumeration but are not offered.
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        /// <summary>
        /// The definition the item was made from, when it came from an enumeration.
        /// </summary>
        public EnumItemDefinition EnumItemDefinition { get; set; }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Base Class Overrides

        public override bool Equals(object obj)
        {
            EnumItem other = obj as EnumItem;
            return other != null && string.Equals(_Name, other._Name);
        }

        public override int GetHashCode()
        {
            return (_Name != null) ? _Name.GetHashCode() : 0;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Drops the listeners and the definition.
        /// </summary>
        public void Dispose()
        {
            PropertyChanged = null;
            EnumItemDefinition = null;
        }

        #endregion
    }
}
