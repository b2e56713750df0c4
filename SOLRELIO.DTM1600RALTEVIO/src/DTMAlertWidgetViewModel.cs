/*
 * Holds the collection of alert groups that the alert widget binds to and owns their lifetime. The
 * collection starts empty in the constructor and the widget fills it. The GroupCollection setter
 * raises a change notification for bindings.
 */
using SOLRELIO.Core;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class DTMAlertWidgetViewModel : SOLRELIOBase
    {
        #region Fields

        private DTMAlertGroupCollection _GroupCollection;

        #endregion Fields

        #region Properties

        public DTMAlertGroupCollection GroupCollection
        {
            get
            {
                return this._GroupCollection;
            }
            set
            {
                this._GroupCollection = value;
                this.OnPropertyChanged("GroupCollection");
            }
        }
        protected SOLRELIO.Util.ILogger _Log;
        #endregion Properties

        public DTMAlertWidgetViewModel(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
            this._GroupCollection = new DTMAlertGroupCollection(_Log);
        }

        /// <summary>
        /// Disposes every non-null group, then clears the collection and sets the field to null, so
        /// GroupCollection reads null afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._GroupCollection != null)
                {
                    var groups = this._GroupCollection.GetEnumerator();
                    while (groups.MoveNext())
                    {
                        DTMAlertGroup alertGroup = groups.Current;

                        if (alertGroup != null)
                        {
                            if (alertGroup != null)
                            {
                                alertGroup.Dispose();
                                alertGroup = null;
                            }
                        }
                    }
                    this._GroupCollection.Clear();
                    this._GroupCollection = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
