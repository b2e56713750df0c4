/*
 * Holds an alert group's name, display text, image, acknowledge-all flags and its alerts, plus a
 * collection that looks groups up by GroupName.
 */
using SOLRELIO.Core;
using System.Collections.ObjectModel;
using SOLRELIO.Common;

namespace SOLRELIO.Controls
{
    public class AlertGroup : SOLRELIOBase
    {
        private bool _acknowledgedAll;
        private bool _enableAcknowledgedAll;
        public string GroupName { get; set; }
        public bool AcknowledgedAll
        {
            get { return _acknowledgedAll; }
            set
            {
                _acknowledgedAll = value;
            }
        }
        public bool EnableAcknowledgedAll
        {
            get { return _enableAcknowledgedAll; }
            set { _enableAcknowledgedAll = value; }
        }
        public string DisplayText { get; set; }
        public string ImageSource { get; set; }
        public AlertCollection Alerts { get; set; }

        public AlertGroup()
        {
            // Alerts starts as an empty collection, so callers can add to it or count it without a
            // null check.
            Alerts = new AlertCollection();
        }

    }
    /// <summary>
    /// Keyed by GroupName: adding a second group with the same name throws, and changing GroupName
    /// after adding leaves the lookup under the old name.
    /// </summary>
    public class AlertGroupCollection : KeyedCollection<string, AlertGroup>
    {
        protected override string GetKeyForItem(AlertGroup item)
        {
            return item.GroupName;
        }
    }
}
