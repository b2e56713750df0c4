using System;
using System.Collections.ObjectModel;
using SOLRELIO.UI;

namespace SOLRELIO.Client
{
    /// <summary>
    /// The widgets a device has open, by widget name.
    /// </summary>
    public class DeviceWidgetCollection : KeyedCollection<string, IWidgetController>, IDisposable
    {
        #region Constructor

        public DeviceWidgetCollection()
        {
        }
        #endregion

        #region Base Class Overrides

        protected override string GetKeyForItem(IWidgetController item)
        {
            return item.Name;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Drops the widgets; they are disposed by whoever opened them.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        #endregion
    }
}
