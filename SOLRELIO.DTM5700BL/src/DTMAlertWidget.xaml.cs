/*
 * Shows a device's alerts grouped as the configuration describes, and lets the user acknowledge
 * all of them or open a linked use case. Initialize loads the texts and the no-alerts image, hands
 * this widget to its DTMAlertWidgetController, and initializes and subscribes that controller. It
 * then fills the view model with one DTMAlertGroup per configured group except the dynamic one,
 * and merges the dynamic group's alerts into each of them. ShowAlert takes subscription results to
 * the UI thread, lets every group update itself, and then switches between the alert list and the
 * no-alerts panel. Each alert update attaches the acknowledge button's Click handler, and a click
 * on that button detaches it.
 */
#region

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

#endregion

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Interaction logic for DTMAlertWidget.xaml
    /// </summary>
    public partial class DTMAlertWidget : WidgetControl, ILocalizable, INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Set in Initialize from Controller. SetEnableState reaches the widget through it, and
        /// Dispose clears it.
        /// </summary>
        private DTMAlertWidgetController _AlertWidgetController;
        /// <summary>
        /// Holds the last link button clicked, so that Dispose can detach OnLinkWidget from it.
        /// </summary>
        private Button _LinkBtn;
        /// <summary>
        /// Gets the _Log.
        /// </summary>
        /// <value>
        /// The _Log.
        /// </value>
        protected ILogger _Log;
        /// <summary>
        /// The _Property changed
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Created in the constructor and used as the DataContext of stkAlerts. It is null after
        /// Dispose.
        /// </summary>
        private DTMAlertWidgetViewModel _ViewModel;
        #endregion
        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="info">The info.</param>
        protected void OnPropertyChanged(string info)
        {
            // Nothing is raised while no handler is attached.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public DTMAlertWidgetViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                // Notifies on every assignment, even when the same instance is set again, and also
                // when Dispose sets it to null.
                _ViewModel = value;
                this.OnPropertyChanged("ViewModel");
            }
        }
        public DTMAlertWidget()
        {
            // InitializeComponent has to run first, so that stkAlerts exists when its DataContext
            // is set below.
            this.InitializeComponent();
            PreviewMouseWheel += this.OnPreviewMouseWheel;
            // The view model and _Log both take the base class Logger.
            ViewModel = new DTMAlertWidgetViewModel(Logger);
            _Log = Logger;
            stkAlerts.DataContext = ViewModel;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel event is swallowed here and raised again as a MouseWheel event on
            // srlAlerts. Wheel input anywhere over the widget therefore goes to that element
            // instead of the control under the pointer.
            e.Handled = true;
            var newEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            newEventArgs.RoutedEvent = MouseWheelEvent;
            srlAlerts.RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// Empty: no text in the widget is translated again when the culture changes.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }
        private void OnLinkWidget(object sender, RoutedEventArgs e)
        {
            try
            {
                _LinkBtn = sender as Button;
                if (_LinkBtn != null)
                {
                    // The button's Tag carries the AlertLink whose WidgetLink names the use case
                    // to launch.
                    var alertLink = _LinkBtn.Tag as AlertLink;
                    // The widget is deactivated while the linked use case runs as an on-top popup,
                    // and it is activated again after LaunchUseCase returns.
                    this.DeactivateWidget();
                    Device.LaunchUseCase(alertLink.WidgetLink, PopupType.OnTop);
                    this.ActivateWidget();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as fatal and are not passed on to the caller.
                _Log.Fatal("Exception in OnLinkWidget " + ex.Message);
            }
        }

        private void OnAckAllAlerts(object sender, RoutedEventArgs e)
        {            
            // Nothing is written unless both a device and a controller are set.
            if (Device == null || Controller == null) return;
            ItemValueCollection acputCollection = new ItemValueCollection();

            // The acknowledge request is a single write of the value 2 to the DiagnosticCode item.
            ItemValue ackAlert = new ItemValue
            {
                Name = "DiagnosticCode",
                Value = 2
            };
            acputCollection.Add(ackAlert);
            OperationContext ackContext = new OperationContext();
            // The write is asynchronous. The callback decides what the user sees once the response
            // arrives, while this method goes on to detach the handler.
            Controller.AsyncIO.WriteAsync(ackContext, acputCollection, writeResponse =>
            {
                // Device and Controller are checked again inside the callback because it runs
                // later, when they may no longer be set.
                if (Device == null || Controller == null) return;

                // Only a Good status code counts as success. Any other status is passed to the
                // controller's error and warning handling.
                if (writeResponse.Status.Code == StatusCode.Good.Code)
                {
                    Device.ShowUserDialog("res_AcknowledgeAllAlarmsMsg", "res_Alerts",
                        SOLRELIOMessageBoxButtons.OK,
                        MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button3, false);

                    // Without a ParentWindow the dialog is still shown, but no window is raised.
                    if (Controller.ParentWindow != null)
                    {
                        // Bring the DTM to the foreground
                        IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(ptr);
                    }
                }
                else
                {
                    if (Device == null || Controller == null) return;
                    Controller.HandleErrorWarningMessages(writeResponse);
                }
                
            });

            // The handler unhooks itself from the sending button until the next alert update, so
            // a repeated click meanwhile sends no second acknowledge write.
            Button btn = sender as Button;
            if (btn != null)
                btn.Click -= OnAckAllAlerts;
        }
        
        protected override IWidgetController CreateDeviceWidget()
        {
            // Initialize relies on Controller being a DTMAlertWidgetController, which is the type
            // created here.
            return new DTMAlertWidgetController(Device, Device.Logger);
        }
        public override void Initialize()
        {
            base.Initialize();
            // The image stays null when the device package or the file is missing. GetImageSource
            // logs a missing file.
            imgNoAlerts.Source = GetImageSource("NoActiveAlerts.gif");
            // Without a resource provider, these text fields keep whatever text they already had.
            if (Device != null && Device.ResourceProvider != null)
            {
                txtInProgress.Text = Device.ResourceProvider.GetString("res_AlertsReadingInProgress");                
                btnAckAllAlerts.Content = Controller.ResourceProvider.GetString("res_AcknowdgeAllAlerts");
                ackAlertMsg.Text = Controller.ResourceProvider.GetString("res_AcknowdgeAllAlertsSimultaneously");
            }


            // The cast result is used without a null check, so Controller must be a
            // DTMAlertWidgetController here. The widget reference is set before Subscribe, so the
            // controller already holds it when the subscription starts.
            _AlertWidgetController = Controller as DTMAlertWidgetController;
            _AlertWidgetController.AlertWidget = this;
            Controller.Initialize();
            Controller.Subscribe();
            //Create the alert group and alert objects  
            InitializeAlerts();
        }
        private void InitializeAlerts()
        {
            //loop through the alert configuration data 
            if (Device != null && Device.DeviceConfiguration != null)
            {
                // When several groups are not "Static", the last one found becomes the dynamic
                // group, and the earlier ones are built like ordinary groups below.
                DTMAlertGroupDefinition dynamicAlertGroupDefinition = null;

                var alertSection = Device.DeviceConfiguration.GetSection("dtmAlertSection");
                // Without this section, or without a device configuration, no groups are created
                // and the group collection stays empty.
                if (alertSection != null)
                {
                    //Find the Dynamic group
                    foreach (var configurationElement in alertSection.Children)
                    {
                        var alertGroupDefinition = configurationElement as DTMAlertGroupDefinition;
                        if (alertGroupDefinition == null) continue;

                        if (alertGroupDefinition.Group != "Static")
                        {
                            dynamicAlertGroupDefinition = alertGroupDefinition;
                        }
                    }

                    //Create the alert group and  alert objects
                    foreach (var configurationElement in alertSection.Children)
                    {
                        var alertGroupDefinition = configurationElement as DTMAlertGroupDefinition;
                        if (alertGroupDefinition == null) continue;

                        // The dynamic group gets no DTMAlertGroup of its own; its alerts go into
                        // every other group instead. For example, groups A and B plus dynamic
                        // group D give a collection of A and B, each also holding D's alerts.
                        if (alertGroupDefinition != dynamicAlertGroupDefinition)
                        {
                            var dtmAlertGroup = CreateDTMAlertGroup(alertGroupDefinition, dynamicAlertGroupDefinition);
                            if (dtmAlertGroup != null)
                            {

                                // GroupVisible comes from the configured Visible flag.
                                // UpdateAlerts shows the alert list only when the chosen group has
                                // GroupVisible set to Visible.
                                if (alertGroupDefinition.Visible)
                                {
                                    dtmAlertGroup.GroupVisible = Visibility.Visible;
                                }
                                else
                                {
                                    dtmAlertGroup.GroupVisible = Visibility.Collapsed;
                                }

                                ViewModel.GroupCollection.Add(dtmAlertGroup);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one group. Its own alert definitions become static alerts, and then the dynamic
        /// definition's alerts are added unless an alert of that name is already present. For
        /// example, own alerts X and Y with dynamic alerts Y and Z give X, Y (static) and Z
        /// (dynamic). A bindable data item is requested from the controller for every definition
        /// name, duplicates included.
        /// </summary>
        private DTMAlertGroup CreateDTMAlertGroup(DTMAlertGroupDefinition alertGroupDefinition, DTMAlertGroupDefinition dynamicAlertGroupDefinition = null)
        {
            DTMAlertGroup dtmAlertGroup = new DTMAlertGroup(Device.Logger);
            dtmAlertGroup.GroupName = alertGroupDefinition.Name;
            // The group name also serves as the resource key for its display text.
            dtmAlertGroup.DisplayText = Device.ResourceProvider.GetString(dtmAlertGroup.GroupName);
            dtmAlertGroup.Value = alertGroupDefinition.Value;
            // In InitializeAlerts this is true only for non-Static groups that were not picked as
            // the dynamic group.
            dtmAlertGroup.IsDynamic = alertGroupDefinition.Group != "Static";

            //create the static alert objects
            foreach (var configurationElement in alertGroupDefinition.Children)
            {
                DTMAlertDefinition alertDefinition = configurationElement as DTMAlertDefinition;
                if (alertDefinition != null)
                {
                    DTMAlert dtmAlert = new DTMAlert(alertDefinition, Device, Device.Logger);
                    dtmAlert.IsDynamic = false;
                    dtmAlertGroup.Alerts.Add(dtmAlert);

                    Controller.GetOrCreateBindableDataItem(alertDefinition.Name);
                }
            }

            if (dynamicAlertGroupDefinition != null)
            {
                //crete the dynamic alert objects
                foreach (var configurationElement in dynamicAlertGroupDefinition.Children)
                {
                    DTMAlertDefinition alertDefinition = configurationElement as DTMAlertDefinition;
                    if (alertDefinition != null)
                    {
                        DTMAlert newDTMAlertObject = new DTMAlert(alertDefinition, Device, Device.Logger);
                        newDTMAlertObject.IsDynamic = true;
                        if (!dtmAlertGroup.Alerts.Contains(newDTMAlertObject.Name))
                            dtmAlertGroup.Alerts.Add(newDTMAlertObject);

                        Controller.GetOrCreateBindableDataItem(alertDefinition.Name);
                    }
                }
            }

            return dtmAlertGroup;
        }

        /// <summary>
        /// Deactivates the widget and releases acquired resources
        /// </summary>
        public override void DeactivateWidget()
        {
            // Every alert that has AlertContent has it deactivated before the base widget itself
            // is deactivated.
            if (ViewModel != null && ViewModel.GroupCollection != null)
            {
                foreach (DTMAlertGroup alertGroup in ViewModel.GroupCollection)
                {
                    if (alertGroup.Alerts.Count > 0)
                    {
                        foreach (DTMAlert alert in alertGroup.Alerts)
                        {
                            if (alert.AlertContent != null)
                                alert.AlertContent.DeactivateWidget();
                        }
                    }
                }
            }
            base.DeactivateWidget();
        }

        private delegate void AlertRefreshDelegate();

        internal void ShowAlert(SubscriptionEvent eventArgs)
        {
            // Invoke blocks the calling thread until UpdateAlerts has finished on the UI thread.
            // GC.Collect below therefore always runs after the update, on the caller's thread.
            if (this.Dispatcher.CheckAccess() == false)
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.UpdateAlerts(eventArgs);
                }));
            else
                this.UpdateAlerts(eventArgs);
            GC.Collect();
        }
        private void UpdateAlerts(SubscriptionEvent eventArgs)
        {
            // A missing event, response or result collection shows the read-failed text and leaves
            // every group and panel as it was.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                this.txtInProgress.Text = this.Device.ResourceProvider.GetString("res_AlertsReadFailed");
                return;
            }
            ItemValueResultCollection results = eventArgs.Response.ResultCollection;

            DTMAlertGroup activeAlertGroup = null;
            if (ViewModel != null && ViewModel.GroupCollection != null)
            {
                foreach (DTMAlertGroup alertGroup in ViewModel.GroupCollection)
                {
                    if (alertGroup != null)
                    {
                        // Each group updates its own alerts from the same result collection.
                        alertGroup.UpdateAlerts(results);
                    }
                }

                // The first group whose Visible property is Visible is taken. That property is
                // separate from GroupVisible, which is checked next.
                activeAlertGroup = ViewModel.GroupCollection.ToList().Where(AG => AG.Visible == Visibility.Visible).FirstOrDefault();
            }

            // The alert list is shown only if such a group exists and its configured GroupVisible
            // is also Visible; otherwise the no-alerts panel is shown. Both branches hide the
            // in-progress text.
            if (activeAlertGroup != null && activeAlertGroup.GroupVisible == Visibility.Visible)
            {
                this.stkAlerts.Visibility = Visibility.Visible;
                // Observers see the button but cannot press it.
                this.btnAckAllAlerts.IsEnabled = !this.Device.IsObserver();
                // Removing the handler before adding it leaves exactly one subscription, whether
                // or not OnAckAllAlerts detached itself after a click.
                this.btnAckAllAlerts.Click -= OnAckAllAlerts;
                this.btnAckAllAlerts.Click += OnAckAllAlerts;
                this.stkNoAlerts.Visibility = Visibility.Collapsed;
                this.txtInProgress.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.stkNoAlerts.Visibility = Visibility.Visible;
                this.stkAlerts.Visibility = Visibility.Collapsed;
                this.txtInProgress.Visibility = Visibility.Collapsed;
            }           
        }

        /// <summary>
        /// Retrieve the image in form of ImageSource
        /// </summary>
        /// <param name="resource">image resource name.</param>
        /// <returns></returns>
        private ImageSource GetImageSource(string resource)
        {
            // Returns null without logging when there is no device or package.
            if (this.Device == null || this.Device.Package == null)
            {
                return null;
            }
            var iconStream = this.Device.Package.GetFileStream(resource);
            if (iconStream != null)
            {
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                // With BitmapCacheOption.None, the image reads from iconStream when it is needed
                // instead of copying it into memory at EndInit, and the stream is not closed here.
                bmpImage.CacheOption = BitmapCacheOption.None;
                bmpImage.StreamSource = iconStream;
                bmpImage.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                bmpImage.Freeze();
                return bmpImage;

            }
            this._Log.Error(String.Format("5700DTM AlertWidget::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", resource));
            return null;
        }


        /// <summary>
        /// Disposes widget resources.
        /// </summary>
        /// <param name="isDisposable">If set to true, the unmanaged resources will be disposed.</param>
        protected override void Dispose(bool isDisposable)
        {
            // The first call sets ViewModel to null, so a second call skips the cleanup;
            // base.Dispose still runs every time.
            if (isDisposable && ViewModel != null)
            {
                PreviewMouseWheel -= this.OnPreviewMouseWheel;
                if (_LinkBtn != null)
                    _LinkBtn.Click -= this.OnLinkWidget;
                // Disposing the view model disposes every alert group it holds.
                ViewModel.Dispose();
                ViewModel = null;
                _AlertWidgetController = null;
            }
            base.Dispose(isDisposable);
        }

        /// <summary>
        /// Reverts unsaved edits: each hot DataItem gets its device value back and loses its hot
        /// flag and validation error. Nothing happens unless the controller is dirty, and IsDirty
        /// itself is not reset here.
        /// </summary>
        public void ClearHotItems()
        {

            if (Controller == null || !Controller.IsDirty)
            {
                return;
            }
            foreach (var dataItem in Controller.BindableItemCollection)
            {
                DataItem item = dataItem as DataItem;
                if (item == null || !item.IsHot)
                {
                    continue;
                }
                // Value is restored only when both values are set. A hot item with either value
                // null keeps its value but still loses its hot flag and error.
                if ((item.DeviceValue != null) && (item.Value != null))
                {
                    item.Value = item.DeviceValue; //restore to device value.
                }
                item.IsHot = false;
                item.ValidationError = null;
            }
        }

        public void SetEnableState(bool state)
        {
            // Enabled is applied on the UI thread. When already on that thread it is set directly;
            // otherwise it is queued with BeginInvoke and may take effect after this method
            // returns. The target is the widget the controller references, which Initialize set to
            // this widget.
            if (this.Dispatcher.CheckAccess())
            {
                if (_AlertWidgetController != null)
                {
                    _AlertWidgetController.AlertWidget.Enabled = state;
                }

            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (_AlertWidgetController != null)
                    {
                        _AlertWidgetController.AlertWidget.Enabled = state;
                    }
                }));
            }
        }
    }
}
