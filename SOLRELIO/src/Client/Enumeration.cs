using System;
using System.Linq;
using SOLRELIO.Util;

namespace SOLRELIO.Client
{
    /// <summary>
    /// The items of an enumerated data item, bound to selection controls. Changes made on another
    /// thread are reported to a control on its own dispatcher thread.
    /// </summary>
    public class Enumeration : ObservableCollectionEx<EnumItem>, IDisposable
    {
        #region Constructor

        public Enumeration()
        {
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the item with this name, or null.
        /// </summary>
        public EnumItem GetEnumItem(string name)
        {
            return this.FirstOrDefault(item => item.Name == name);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Clear();
        }

        #endregion
    }
}
