/*
 * A content control that shows one method page. Initialize takes the first child of the page
 * definition's view and, if that child is a layout definition, asks the device's control factory
 * to build it and makes the result the Content. Device, Controller and Definition must be set
 * before Initialize. Enabled and Visible can be set from any thread, and Visible is also applied
 * to WPF Visibility on the dispatcher. Close and Dispose both remove the layout from its device.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Localization;

namespace SOLRELIO.Controls
{
    public class MethodPageLayout : ContentControl, IControl, IDisposable, IContainerControl, IControlEx, ILocalizable
    {
        #region Properties and Variables

        /// <summary>
        /// These public fields back Enabled and Visible; writing them directly skips the dispatcher
        /// handling and leaves WPF Visibility unchanged.
        /// </summary>
        public bool _Enabled = false;

        public bool _Visible = false;

        public IDPIContainer Container { get; set; }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IDevice Device { get; set; }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }

            set
            {
                // Off the UI thread the write goes through a blocking Dispatcher.Invoke, so it is
                // complete when the setter returns.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)
                        delegate
                        {
                            _Enabled = value;
                        });
                    return;
                }
                else
                {
                    _Enabled = value;
                }
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }

            set
            {
                // _Visible is stored at once on the calling thread, and only the Visibility change
                // goes through the dispatcher; false collapses the control and frees its layout
                // space.
                _Visible = value;
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(
                        (Action)
                        delegate
                        {
                            Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                        });
                    return;
                }

                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ControlCollection ControlList { get; set; }

        #endregion Properties and Variables

        #region Constructor

        public MethodPageLayout()
        {
            ControlList = new ControlCollection();
        }

        #endregion Constructor

        #region Public Functions

        public void Initialize()
        {
            // A definition that is not a MethodPageDefinition becomes null, and the layout then
            // stays empty.
            MethodPageDefinition pageDefinition = Definition as MethodPageDefinition;

            BuildLayout(pageDefinition);
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }

        public void Close()
        {
            // Removes the layout from its device but keeps all references; after Dispose, Device
            // is null and this call throws.
            Device.RemoveControl(this);
        }

        public void OnCultureChanged(string culture)
        {
        }

        #endregion Public Functions

        #region Private Functions

        private void BuildLayout(MethodPageDefinition pageDefn)
        {
            if (pageDefn != null)
            {
                // Only the first child of the view is used; a missing or non-layout first child
                // leaves Content unset, and a null View throws.
                LayoutDefinition layout = pageDefn.View.Children.FirstOrDefault() as LayoutDefinition;

                if (layout != null)
                {
                    IControl control = Device.ControlFactory.CreateControl(Controller, this, layout);

                    this.Content = control;
                }
            }
        }

        #endregion Private Functions

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                // The child control collection is disposed before the layout detaches from the
                // device and clears its references.
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }
                if (Device != null)
                {
                    Device.RemoveControl(this);
                    Device = null;
                }
                Controller = null;
                Container = null;
                Definition = null;
            }
        }

        #endregion Dispose
    }
}
