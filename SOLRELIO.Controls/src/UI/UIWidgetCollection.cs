using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The widgets a widget host holds, in the order they were pushed; the last one is on top.
    /// </summary>
    public class UIWidgetCollection : Collection<IWidget>, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes every widget, then empties the collection.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                foreach (IWidget widget in this)
                {
                    if (widget != null)
                    {
                        widget.Dispose();
                    }
                }
                Clear();
            }
        }
    }
}
