using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Base of the widgets (the top-level screens built from a WidgetDefinition). Initialize gives
    /// the widget its controller, made by CreateDeviceWidget and told about this widget and its
    /// definition; the derived widget then initializes and subscribes the controller. A host
    /// activates and deactivates the widget, asks PrepareToClose before closing it, and is asked
    /// through RequestCloseWidget to close it.
    /// </summary>
    public class WidgetControl : UserControl, IWidget, IControl, IContainerControl, IControlEx
    {
        private RequestCloseWidgetDelegate _RequestCloseWidget;
        private EventHandler _WidgetClosed;

        public WidgetControl()
        {
            ControlList = new ControlCollection();
            Logger = new Logger(Log.Logger);
        }

        public event RequestCloseWidgetDelegate RequestCloseWidget
        {
            add { _RequestCloseWidget += value; }
            remove { _RequestCloseWidget -= value; }
        }

        public event EventHandler WidgetClosed
        {
            add { _WidgetClosed += value; }
            remove { _WidgetClosed -= value; }
        }

        public ILogger Logger { get; set; }

        public IDPIContainer Container { get; set; }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IDevice Device { get; set; }

        public ControlCollection ControlList { get; set; }

        public string WidgetName { get; set; }

        public bool EnableCloseWidget { get; set; }

        public bool IsDirty
        {
            get { return (Controller != null && Controller.IsDirty) || NestedWidgets(ControlList).Any(widget => widget.IsDirty); }
        }

        public bool Enabled
        {
            get { return IsEnabled; }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { IsEnabled = value; }));
                }
                else
                {
                    IsEnabled = value;
                }
            }
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
                }
                else
                {
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The controller of a plain widget; widgets with their own controller override this.
        /// </summary>
        protected virtual IWidgetController CreateDeviceWidget()
        {
            return new WidgetController(Device);
        }

        public virtual void Initialize()
        {
            Controller = CreateDeviceWidget();
            WidgetController controller = Controller as WidgetController;
            if (controller != null)
            {
                controller.Widget = this;
                controller.Definition = Definition as WidgetDefinition;
            }
            if (string.IsNullOrEmpty(WidgetName) && Definition != null)
            {
                WidgetName = Definition.Name;
            }
        }

        /// <summary>
        /// A widget that is not on top (e.g. while a popup it launched is open) takes no input; on
        /// top again, its mediators are told.
        /// </summary>
        public virtual void ActivateWidget()
        {
            Enabled = true;
            WidgetController controller = Controller as WidgetController;
            if (controller != null)
            {
                controller.OnWidgetActivate();
            }
        }

        public virtual void DeactivateWidget()
        {
            Enabled = false;
        }

        public virtual void SetEnableState(bool state)
        {
            Enabled = state;
        }

        /// <summary>
        /// With changes not yet written the user is asked: Yes writes them, No drops them, Cancel
        /// keeps the widget open.
        /// </summary>
        public virtual bool PrepareToClose()
        {
            if (IsDirty && Device != null)
            {
                SOLRELIOMessageBoxResults result = Device.ShowUserDialog("WidgetChangesWarning", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNoCancel, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button3, false);
                if (result == SOLRELIOMessageBoxResults.Cancel)
                {
                    return false;
                }
                if (result == SOLRELIOMessageBoxResults.Yes)
                {
                    Save();
                }
                else
                {
                    CancelChanges();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the changed items of this widget and of the widgets its layout holds; after a good write (every
        /// device item written) nothing is left changed, the screen items the write does not send neither.
        /// </summary>
        public virtual void Save()
        {
            if (Controller != null && StatusCode.IsGood(Controller.WriteHotItems()) && Controller.GetHotItems().All(value => !Controller.GetItem(value.Name).IsDeviceItem))
            {
                Controller.ClearAllHotItems();
            }
            foreach (IWidget widget in NestedWidgets(ControlList))
            {
                widget.Save();
            }
        }

        /// <summary>
        /// Puts every changed item, here and in the widgets its layout holds, back to the value the device holds.
        /// </summary>
        public virtual void CancelChanges()
        {
            foreach (IWidget widget in NestedWidgets(ControlList))
            {
                widget.CancelChanges();
            }
            WidgetController controller = Controller as WidgetController;
            if (controller != null)
            {
                controller.RestoreHotItems();
            }
            else if (Controller != null)
            {
                Controller.ClearAllHotItems();
            }
        }

        /// <summary>
        /// Closes the widgets its layout holds, tells the mediators, unregisters the widget from its
        /// device and tells the listeners it is closed.
        /// </summary>
        public virtual void Close()
        {
            foreach (IWidget widget in NestedWidgets(ControlList))
            {
                widget.Close();
            }
            WidgetController controller = Controller as WidgetController;
            if (controller != null)
            {
                controller.BeforeCloseWidget();
            }
            if (Device != null && Controller != null)
            {
                Device.RemoveWidget(Controller);
            }
            if (_WidgetClosed != null)
            {
                _WidgetClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The widgets the layout holds (not those nested in them: each widget takes in its own).
        /// </summary>
        private static IEnumerable<IWidget> NestedWidgets(ControlCollection controls)
        {
            if (controls == null)
            {
                yield break;
            }
            foreach (IControl control in controls)
            {
                if (control is IWidget)
                {
                    yield return (IWidget)control;
                }
                else if (control is IContainerControl)
                {
                    foreach (IWidget widget in NestedWidgets(((IContainerControl)control).ControlList))
                    {
                        yield return widget;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the host to close this widget, when the host allows it.
        /// </summary>
        public void OnRequestCloseDeviceWidget()
        {
            if (EnableCloseWidget && _RequestCloseWidget != null)
            {
                _RequestCloseWidget(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }
                IDisposable controller = Controller as IDisposable;
                if (controller != null)
                {
                    controller.Dispose();
                }
                _RequestCloseWidget = null;
                _WidgetClosed = null;
                Controller = null;
                Container = null;
                Definition = null;
                Device = null;
            }
        }
    }
}
