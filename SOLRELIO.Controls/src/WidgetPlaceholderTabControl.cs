/*
 * Shows each launched widget in its own tab of a WPF TabControl, while a stack records the order
 * in which widgets were launched. Launch builds a new widget through the device's control factory
 * every time. It names and pushes the widget, adds a tab headed by its localized label and selects
 * that tab. Selection changes activate the selected widget and deactivate the others by comparing
 * WidgetName. A widget's close request moves it to the top of the stack and lets it refuse through
 * PrepareToClose. It then closes the widget, removes its tab and selects the tab of the most
 * recently launched remaining widget.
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
using System.Windows.Input;
using SOLRELIO.Data;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace SOLRELIO.Controls
{
    public class WidgetPlaceHolderTabControl : TabControl, IWidgetLauncher, IDisposable
    {
        public IDevice Device { get; set; }
        public IDPIContainer Container { get; set; }

        /// <summary>
        /// Launch order, last element most recent; tab order in Items stays in step only because
        /// tabs are added at the end and removed by their content.
        /// </summary>
        private UIWidgetCollection _WidgetStack = new UIWidgetCollection();

        public WidgetPlaceHolderTabControl()
            : base()
        {
            // The selection handler is attached in the constructor, so every later selection
            // change runs UpdateActiveWidget, including one caused by adding or removing tabs.
            SelectedIndex = 0;
            SelectionChanged += new SelectionChangedEventHandler(WidgetPlaceHolderContentControl_SelectionChanged);
        }

        public void Push(IWidget item)
        {
            _WidgetStack.Add(item);
        }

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
        /// Returns the first widget whose Definition.Name matches; Launch does not call it, so
        /// launching the same name twice makes two tabs.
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
        /// Moves the widget to the top of the stack and adds another tab for it; tabs already
        /// showing it are not removed.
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
            // Returns before UpdateActiveWidget, leaving tabs, stack and activation as they were.
            if (widgetDefinition == null)
            {
                return;
            }

            //Ask the IControlFactory to deterministically construct a IWidget for us
            UIElement widgetElement = Device.ControlFactory.CreateWidget(Container, Device, null, widgetDefinition) as UIElement;
            //If the construction suceeded do the showing;
            if (widgetElement is IWidget)
            {
                // With mode None the Tab key does not move focus among the widget's elements; its
                // tab gets the same setting in ShowWidget.
                KeyboardNavigation.SetTabNavigation(widgetElement, KeyboardNavigationMode.None);

                IWidget widget = widgetElement as IWidget;
                // The requested name, not the definition's, is what UpdateActiveWidget compares
                // when deciding which widgets are active.
                widget.WidgetName = widgetName;
                widget.RequestCloseWidget += Widget_CloseWidget;
                widget.EnableCloseWidget = true;
                Push(widget);
                ShowWidget(widget);

                // Items.Count is at least 1 after ShowWidget, e.g. with two tabs open a third
                // launch selects index 2.
                if (Items.Count >= 1)
                {
                    // Selecting the last tab after every launch brings the new widget forward.
                    SelectedIndex = Items.Count - 1;
                }
            }
            // Runs even when the factory produced no widget or the selected index did not change,
            // so activation matches the selected tab after every launch with a known definition.
            UpdateActiveWidget();
        }

        /// <summary>
        /// Also applies the "TabHeaderDataTemplate" resource as the tab's content template;
        /// FindResource throws if no resource with that key is in scope, and a resource of another
        /// type gives a null template.
        /// </summary>
        private void ShowWidget(IWidget widget, bool isStyle)
        {
            //Activate the new widget so that listeners can activate appropriately.
            if (widget != null)
            {
                widget.ActivateWidget();
            }

            // The widget must be an IControl with a Definition, since its label is read without a
            // null check.
            IControl control = widget as IControl;
            TabItem tab = new TabItem 
            { 
                Header = Device.ResourceProvider.GetString(control.Definition.Label), 
                Content = widget 
            };

            if (isStyle)
            {
                tab.ContentTemplate = this.FindResource("TabHeaderDataTemplate") as DataTemplate;
            }

            KeyboardNavigation.SetTabNavigation(tab, KeyboardNavigationMode.None);
            Items.Add(tab);
        }

        /// <summary>
        /// Activates the widget before its tab exists; UpdateActiveWidget later deactivates it
        /// again if another tab ends up selected.
        /// </summary>
        private void ShowWidget(IWidget widget)
        {
            //Activate the new widget so that listeners can activate appropriately.
            if (widget != null)
            {
                widget.ActivateWidget();
            }

            IControl control = widget as IControl;
            TabItem tab = new TabItem { Header = Device.ResourceProvider.GetString(control.Definition.Label), Content = widget };
            KeyboardNavigation.SetTabNavigation(tab, KeyboardNavigationMode.None);
            Items.Add(tab);
        }

        private void Widget_ShowPreviousWidget(object source, EventArgs ev)
        {
            CloseAndShowPreviousWidget();
        }

        /// <summary>
        /// Closes the widget on top of the stack. PrepareToClose returning false leaves everything
        /// as it was, while an exception from it is logged and the close goes ahead.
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

            // Pop takes the widget that requested the close (Widget_CloseWidget moves it to the
            // top), closes it and removes its tab; the tab of the widget below it is selected.
            found = Pop();
            if (found != null)
            {
                if (found is IControl)
                {
                    IControl control = found as IControl;
                    control.Close();
                }
                Items.Remove(Items.OfType<TabItem>().FirstOrDefault(tab => tab.Content == found));
            }
            try
            {
                IWidget widget = Peek();
                // The new top is the most recently launched of the remaining widgets, which need
                // not be the neighbouring tab; with an empty stack nothing matches and
                // SelectedItem becomes null.
                SelectedItem = Items.OfType<TabItem>().FirstOrDefault(tab => tab.Content == widget);
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }
        }

        void Widget_CloseWidget(object source, EventArgs ev)
        {
            // Any tab's widget can ask to close, not only the last launched one.
            Remove(source as IWidget);
            // Moving the source to the end makes it the widget that CloseAndShowPreviousWidget
            // peeks at, asks and pops. For example, stack A,B,C with B asking becomes A,C,B; B
            // then closes and C's tab is selected.
            Push(source as IWidget);
            CloseAndShowPreviousWidget();
        }

        public void Remove(string widgetName)
        {
        }

        /// <summary>
        /// Clears only the tabs; the stack still holds the widgets.
        /// </summary>
        public void RemoveAll()
        {
            Items.Clear();
        }

        /// <summary>
        /// Activates every widget whose WidgetName equals the selected tab's and deactivates the
        /// rest, e.g. tabs A, B, C with B selected activates B and deactivates A and C.
        /// </summary>
        private void UpdateActiveWidget()
        {
            var tabs = this;
            if (tabs == null)
            {
                return;
            }

            var selectedTab = tabs.SelectedItem as TabItem;
            if (selectedTab == null)
            {
                return;
            }

            var activeWidget = selectedTab.Content as IWidget;
            if (activeWidget == null || String.IsNullOrEmpty(activeWidget.WidgetName))
            {
                return;
            }

            foreach (TabItem tab in tabs.Items)
            {
                var w = tab.Content as IWidget;
                // The loop returns at the first tab without a named widget, so tabs after it keep
                // their previous activation.
                if (w == null || String.IsNullOrEmpty(w.WidgetName))
                {
                    return;
                }

                if (activeWidget.WidgetName == w.WidgetName)
                {
                    w.ActivateWidget();
                }
                else
                {
                    w.DeactivateWidget();
                }
            }
        }

        void WidgetPlaceHolderContentControl_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            UpdateActiveWidget();
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a true argument does anything: it disposes the stack, clears the field so a second
        /// call skips that step, and detaches the selection handler.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (!disposable)
            {
                return;
            }

            if (_WidgetStack != null)
            {
                _WidgetStack.Dispose();
                _WidgetStack = null;
            }

            SelectionChanged -= new SelectionChangedEventHandler(WidgetPlaceHolderContentControl_SelectionChanged);

        }

        #endregion


    }
}
