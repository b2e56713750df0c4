/*
 * Hosts widgets one at a time in a content control, keeping launched widgets in a stack whose last
 * element is shown. Launch resolves a widget definition through the device. If the widget on top
 * is dirty, Launch asks the user whether to save, discard or stay, then deactivates it. It then
 * either brings an open widget of that name to the top or builds a new one through the control
 * factory and pushes it. A widget's close request pops the top widget once it agrees to close,
 * closes it and shows the one beneath.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using System.Linq;

namespace SOLRELIO.Controls
{
    public class WidgetPlaceHolderContentControl : ContentControl, IWidgetLauncher, IDisposable
    {
        /// <summary>
        /// Ordered list used as a stack: the last element is the top and the one shown as Content.
        /// </summary>
        private UIWidgetCollection _WidgetStack;

        public IDevice Device { get; set; }
        public IDPIContainer Container { get; set; }

        public WidgetPlaceHolderContentControl()
            : base()
        {
            _WidgetStack = new UIWidgetCollection();
        }

        public void Push(IWidget item)
        {
            _WidgetStack.Add(item);
        }

        /// <summary>
        /// Returns null on an empty stack instead of throwing; Peek does the same.
        /// </summary>
        public IWidget Pop()
        {
            if (_WidgetStack.Count > 0)
            {
                var last = _WidgetStack.Last();
                _WidgetStack.Remove(last);
                return last;
            }
            return null;
        }

        public IWidget Peek()
        {
            if (_WidgetStack.Count > 0)
            {
                return _WidgetStack.Last();
            }
            return null;
        }

        public void Remove(IWidget item)
        {
            _WidgetStack.Remove(item);
        }

        /// <summary>
        /// Matches on Definition.Name, so widgets that are not IControl are never found; the first
        /// match in push order is returned.
        /// </summary>
        public IWidget Find(string widgetName)
        {
            foreach (var w in _WidgetStack)
            {
                if (w is IControl)
                {
                    IControl control = w as IControl;
                    if (control.Definition.Name == widgetName)
                    {
                        return w;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Remove then Push moves the widget to the end of the stack, e.g. stack A,B,C with
        /// BringToTop(A) becomes B,C,A, and A is shown.
        /// </summary>
        public void BringToTop(IWidget widget)
        {
            Remove(widget);
            Push(widget);
            ShowWidget(widget);
        }

        public void Launch(string widgetName)
        {
            //Get the WidgetDefinition
            WidgetDefinition widgetDefinition = Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            if (widgetDefinition == null)
            {
                return;
            }

            // The search uses the definition's own Name rather than the requested widgetName.
            IWidget found = Find(widgetDefinition.Name);
            IWidget oldTop = Peek();
            // Nothing is asked when the requested widget is already on top; it is simply brought
            // to the top again below.
            if (oldTop != null && oldTop != found)
            {
                if (oldTop.IsDirty)
                {
                    // Yes saves and No discards before moving on. Cancel returns with the old
                    // widget still active and shown. Any other result goes on without saving or
                    // discarding.
                    SOLRELIOMessageBoxResults result = Device.ShowUserDialog("WidgetChangesWarning", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNoCancel, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button3, false);
                    if (result == SOLRELIOMessageBoxResults.Yes)
                    {
                        oldTop.Save();
                    }
                    if (result == SOLRELIOMessageBoxResults.No)
                    {
                        oldTop.CancelChanges();
                    }
                    if (result == SOLRELIOMessageBoxResults.Cancel)
                    {
                        return;
                    }
                }
                // The old top stays in the stack, only deactivated, so Launch can bring it back
                // later.
                oldTop.DeactivateWidget();
            }
            if (found != null)
            {
                BringToTop(found);
                return;
            }
            //Ask the IControlFactory to deterministically construct a IWidget for us
            UIElement widgetElement = Device.ControlFactory.CreateWidget(Container, Device, null, widgetDefinition) as UIElement;
            //If the construction suceeded do the showing;
            if (widgetElement is IWidget)
            {
                // Reached only when the factory returned a UIElement implementing IWidget;
                // otherwise Launch ends with nothing pushed or shown.
                IWidget widget = widgetElement as IWidget;
                // The close request is the route by which this widget reaches
                // CloseAndShowPreviousWidget.
                widget.RequestCloseWidget += new RequestCloseWidgetDelegate(widget_CloseWidget);
                widget.EnableCloseWidget = true;
                Push(widget);
                ShowWidget(widget);
            }
        }

        private void ShowWidget(IWidget widget)
        {
            //Activate the new widget so that listeners can activate appropriately.
            if (widget != null)
            {
                widget.ActivateWidget();
            }

            // With a null widget, as when the stack has emptied, Content is cleared.
            Content = widget;
        }

        private void widget_ShowPreviousWidget(object source, EventArgs ev)
        {
            CloseAndShowPreviousWidget();
        }

        /// <summary>
        /// Closes whichever widget is on top, regardless of which widget asked. PrepareToClose
        /// returning false aborts with nothing changed, while an exception from it is logged and
        /// the close goes ahead.
        /// </summary>
        private void CloseAndShowPreviousWidget()
        {
            IWidget found = null;

            try
            {
                found = Peek();
                if (found != null)
                {
                    bool requestClose = found.PrepareToClose();
                    if (!requestClose)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }

            // Reached only when the top widget agreed to close or PrepareToClose threw.
            found = Pop();
            if (found != null)
            {
                if (found is IControl)
                {
                    IControl control = found as IControl;
                    control.Close();
                }
            }
            try
            {
                IWidget widget = Peek();
                // The widget beneath is activated again and shown; when the stack is empty Content
                // becomes null.
                ShowWidget(widget);
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }
        }

        private void widget_CloseWidget(object source, EventArgs ev)
        {
            CloseAndShowPreviousWidget();
        }

        public void Remove(string widgetName)
        {
        }

        public void RemoveAll()
        {
            // Only the displayed content is cleared; the stack keeps its widgets, so Peek and
            // Launch still see them.
            Content = null;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable && _WidgetStack != null)
            {
                // After disposal the field is null, and a second Dispose skips this block.
                _WidgetStack.Dispose();
                _WidgetStack = null;
            }
        }

        #endregion
    }

}
