/*
 * Holds one wizard step: its page definition, plus the page object and view, which are created the
 * first time the step is shown. Disposing a node disposes the page and disposes the view only if
 * it implements IControl. It drops the definition reference without disposing it.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Common;
    using SOLRELIO.UI;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Provides details on Page
    /// </summary>
    public class PageNode : IDisposable
    {
        private IMethodPage _Page;
        private UIElement _View;
        private MethodPageDefinition _Definition;

        public IMethodPage Page
        {
            get
            {
                return this._Page;
            }

            set
            {
                this._Page = value;
            }
        }

        public UIElement View
        {
            get
            {
                return this._View;
            }

            set
            {
                this._View = value;
            }
        }

        public MethodPageDefinition Definition
        {
            get
            {
                return this._Definition;
            }

            set
            {
                this._Definition = value;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            // Each field is checked first, so a node whose page was never created skips the
            // missing page and view.
            if (disposable)
            {
                if (this._Page != null)
                {
                    this._Page.Dispose();
                    this._Page = null;
                }

                if (this._View != null)
                {
                    // A view that is not an IControl is neither disposed nor cleared.
                    IControl control = this._View as IControl;
                    if (control != null)
                    {
                        control.Dispose();
                        control = null;
                    }
                }

                if (this._Definition != null)
                {
                    this._Definition = null;
                }
            }
        }
    }
}
