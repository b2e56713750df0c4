/*
 * Holds the alert groups that DTMAlertWidget binds to and fills in InitializeAlerts, and releases
 * them on disposal. The collection is created empty in the constructor. Dispose disposes each
 * group, empties the collection and sets it to null.
 */
#region

using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Runtime.CompilerServices;

#endregion

namespace SOLRELIO.DTM5700BL
{
    public class DTMAlertWidgetViewModel : SOLRELIOBase
    {
        protected ILogger _Log;
        DTMAlertGroupCollection _GroupCollection;
        public DTMAlertGroupCollection GroupCollection
        {
            get
            {
                return _GroupCollection;
            }
            set
            {
                _GroupCollection = value;
                this.OnPropertyChanged("GroupCollection");
            }
        }

        public DTMAlertWidgetViewModel(ILogger logger)
            : base(logger)
        {
            _Log = logger;
            _GroupCollection = new DTMAlertGroupCollection(_Log);
        }
        protected override void Dispose(bool disposing)
        {
            // After disposal GroupCollection returns null, so callers have to check for it. Null
            // entries in the collection are skipped.
            if (disposing)
            {
                if (_GroupCollection != null)
                {
                    foreach (DTMAlertGroup group in _GroupCollection)
                    {
                        if (group != null)
                        {
                            group.Dispose();
                        }
                    }
                    _GroupCollection.Clear();
                    _GroupCollection = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
