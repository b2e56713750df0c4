/*
 * Keeps the collection of alert groups for an alert widget and releases those groups when the
 * widget is disposed. The constructor creates an empty group collection that shares the view
 * model's logger. Assigning GroupCollection raises a change notification, so a bound view picks up
 * a replaced collection. Managed disposal disposes each group, empties the list and drops it.
 */
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    public class AlertWidgetViewModel : SOLRELIOBase
    {
        #region GroupCollection
        DTMAlertGroupCollection _GroupCollection;
        public DTMAlertGroupCollection GroupCollection
        {
            get { return _GroupCollection; }
            set
            {
                _GroupCollection = value;
                OnPropertyChanged("GroupCollection");
            }
        }
        #endregion

        #region Constructor
        public AlertWidgetViewModel(ILogger logger)
            : base(logger)
        {
            //initialize collections
            _GroupCollection = new DTMAlertGroupCollection(_Logger);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // The null check makes a second Dispose(true) skip the loop, because the field is
            // already null after the first call.
            if (disposing && _GroupCollection != null)
            {

                // Each group disposes its own alert collection before the list is cleared.
                foreach (DTMAlertGroup alert in _GroupCollection)
                {
                    if (alert != null)
                    {
                        if (alert != null)
                        {
                            alert.Dispose();
                        }
                    }
                }
                _GroupCollection.Clear();
                // Set to null after clearing, so GroupCollection returns null once disposed;
                // callers guard for that.
                _GroupCollection = null;
            }
            // Base disposal runs whether disposing is true or false.
            base.Dispose(disposing);
        }
    }
}
