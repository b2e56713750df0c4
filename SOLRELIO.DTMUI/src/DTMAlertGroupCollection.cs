/*
 * Keeps alert groups keyed by GroupName and files alerts into them by name. AddDTMAlertToGroup
 * creates a missing group on demand, then adds, replaces or removes the alert depending on its
 * CanInclude flag. Dispose disposes every group and then clears the collection.
 */
using System;
using System.Collections.ObjectModel;

namespace SOLRELIO
{
    public class DTMAlertGroupCollection : KeyedCollection<String, DTMAlertGroup>, IDisposable
    {
        protected SOLRELIO.Util.ILogger _Log = new SOLRELIO.Util.Logger(NLog.LogManager.GetCurrentClassLogger());

        public DTMAlertGroupCollection(SOLRELIO.Util.ILogger logger)
        {
            this._Log = logger;
        }

        protected override string GetKeyForItem(DTMAlertGroup item)
        {
            return item.GroupName;
        }

        /// <summary>
        /// A null or empty groupName does nothing at all. For example, if "Pumps" is absent, a call
        /// with alert "A1" that has CanInclude set to true creates the group and appends A1. A
        /// later "A1" with CanInclude set to false removes the matching entry, and the group
        /// remains even when it is empty.
        /// </summary>
        public void AddDTMAlertToGroup(String groupName, DTMAlert alert)
        {
            if (!String.IsNullOrEmpty(groupName))
            {
                if (!this.Contains(groupName))
                {
                    var group = new DTMAlertGroup(this._Log);
                    group.GroupName = groupName;
                    this.Add(group);
                }

                if (alert.CanInclude)
                {
                    // Matching relies on DTMAlert equality, which goes by name, so a new instance
                    // with the same name replaces the stored one in place and keeps its position.
                    if (this[groupName].Alerts.Contains(alert))
                    {
                        int index = this[groupName].Alerts.IndexOf(alert);
                        this[groupName].Alerts[index] = alert;
                    }
                    else
                    {
                        this[groupName].Alerts.Add(alert);
                    }
                }
                else
                {
                    // An excluded alert that is not in the group is simply ignored.
                    if (this[groupName].Alerts.Contains(alert))
                    {
                        var index = this[groupName].Alerts.IndexOf(alert);
                        this[groupName].Alerts.RemoveAt(index);
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this.Items != null)
                {
                    // Each non-null group is disposed before the backing list is cleared.
                    var enumerator = GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current != null)
                        {
                            enumerator.Current.Dispose();
                        }
                    }
                    this.Items.Clear();
                }
            }
        }
    }
}
