/*
 * Keeps widget mediators keyed by their Name. Disposing the collection disposes each non-null
 * mediator it holds and then empties it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLRELIO.UI
{
    public class MediatorCollection : KeyedCollection<string, IWidgetMediator>, IDisposable
    {
        /// <summary>
        /// Adding a second mediator with the same Name makes the KeyedCollection throw
        /// ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(IWidgetMediator item)
        {
            return item.Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                IEnumerator<IWidgetMediator> enumerator = GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IWidgetMediator mediator = enumerator.Current;
                    if (mediator != null)
                    {
                        mediator.Dispose();
                        mediator = null;
                    }
                }
                // Clear runs only after the loop, so every mediator can still be found by name
                // while the others are being disposed.
                Clear();
            }
        }
    }
}
