using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The child controls of a container, keyed by the name of each control's definition.
    /// </summary>
    public class ControlCollection : KeyedCollection<string, IControl>, IDisposable
    {
        protected override string GetKeyForItem(IControl item)
        {
            return item.Definition.Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes every control, then empties the collection.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                IEnumerator<IControl> enumerator = GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IControl control = enumerator.Current;
                    if (control != null)
                    {
                        control.Dispose();
                    }
                }
                Clear();
            }
        }
    }
}
