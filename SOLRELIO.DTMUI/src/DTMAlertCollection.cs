/*
 * Keeps alerts keyed by their Name, so adding a second alert with a name already present throws.
 * DTMAlerts returns a new list copy on each read. Dispose disposes every alert and empties the
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace SOLRELIO
{
    public class DTMAlertCollection : KeyedCollection<String, DTMAlert>, IDisposable
    {
        protected override string GetKeyForItem(DTMAlert item)
        {
            return item.Name;
        }

        public List<DTMAlert> DTMAlerts
        {
            get
            {
                return this.ToList<DTMAlert>();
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
                    // Each non-null alert is disposed before the backing list is cleared.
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
