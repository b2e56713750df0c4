/*
 * Shows a device's alert groups in a WPF widget and lets the user acknowledge all alerts or follow
 * an alert's link. Initialize builds the groups from the "dtmAlertSection" configuration into the
 * view model bound to stkAlerts. It then links the DTMAlertWidgetController back to this widget
 * and subscribes. Each subscription update reaches ShowAlert, which moves to the UI thread,
 * refreshes every group and switches between the alert list and the no-alerts panel. The
 * acknowledge button is hooked up again on each update and sends a single write of
 * "AcknowledgeAllAlarms" = true.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using NLog;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public partial class DTMAlertWidget : WidgetControl, ILocalizable, INotifyPropertyChanged, IDTMWidget
    {
        #region Fields

        /// <summary>
        /// Typed view of Controller, set in Initialize and cleared in Dispose; SetEnableState goes
        /// through it, so it does nothing outside that span.
        /// </summary>
        private DTMAlertWidgetController _AlertWidgetController;
        /// <summary>
        /// Holds the last link button clicked; Dispose unhooks OnLinkWidget only from this one
        /// button.
        /// </summary>
        private Button _LinkBtn;
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged event, raised by OnPropertyChanged.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        private DTMAlertWidgetViewModel _ViewModel;

        #endregion Fields

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        protected void OnPropertyChanged(string info)
        {
            if (this._PropertyChanged != null)
            {
                this._PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion INotifyPropertyChanged

        #region Properties

        /// <summary>
        /// Setting raises PropertyChanged("ViewModel"), including when Dispose assigns null.
        /// </summary>
        public DTMAlertWidgetViewModel ViewModel
        {
            get
            {
                return this._ViewModel;
            }

            set
            {
                this._ViewModel = value;
                this.OnPropertyChanged("ViewModel");
            }
        }

        protected NLog.Logger _Log = LogManager.GetCurrentClassLogger();
        #endregion Properties

        /// <summary>
        /// stkAlerts gets the view model as its DataContext once, here; InitializeAlerts later adds
        /// the groups into that same view model's GroupCollection.
        /// </summary>
        public DTMAlertWidget()
        {
            InitializeComponent();
            this.PreviewMouseWheel += OnPreviewMouseWheel;
            ViewModel = new DTMAlertWidgetViewModel(this.Logger);
            stkAlerts.DataContext = ViewModel;
        }

        /// <summary>
        /// Marks the wheel event handled and raises a new MouseWheel event with the same device,
        /// timestamp and delta on srlAlerts. Wheel input anywhere over the widget then goes to that
        /// element rather than to the child under the pointer.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            e.Handled = true;
            MouseWheelEventArgs wheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            wheelEventArgs.RoutedEvent = MouseWheelEvent;
            this.srlAlerts.RaiseEvent(wheelEventArgs);
        }

        #region ILocalizable Members

        public void OnCultureChanged(string culture)
        {
        }

        #endregion ILocalizable Members

        #region Methods

        /// <summary>
        /// Follows the AlertLink stored in the clicked button's Tag. Every alert's content is
        /// deactivated before the linked use case is launched as a visible popup, and the widget is
        /// activated again once LaunchUseCase returns. Any exception, including one from a Tag that
        /// is not an AlertLink, is only logged.
        /// </summary>
        private void OnLinkWidget(object sender, RoutedEventArgs e)
        {
            try
            {
                _LinkBtn = sender as Button;
                if (_LinkBtn != null)
                {
                    AlertLink alertLink = _LinkBtn.Tag as AlertLink;
                    DeactivateWidget();
                    this.Device.LaunchUseCase(alertLink.WidgetLink, PopupType.Visible);
                    ActivateWidget();

                }

            }
            catch (Exception ex)
            {
                _Log.Fatal("Exception in OnLinkWidget " + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing if Device or Controller is null; otherwise writes one item,
        /// AcknowledgeAllAlarms = true.
        /// </summary>
        private void OnAckAllAlerts(object sender, RoutedEventArgs e)
        {
            const string ackAlertKey = "AcknowledgeAllAlarms";
            if(this.Device == null || this.Controller == null)
            {
                return;
            }

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            ItemValue itemValueForCommand = new ItemValue() { Name = ackAlertKey, Value = true };
            itemValueCollection.Add(itemValueForCommand);

            // The callback runs after the write completes, so Device and Controller are checked
            // again. A Good status shows the confirmation dialog and brings the parent window back
            // to the foreground. Any other status is passed to HandleErrorWarningMessages.
            this.Controller.AsyncIO.WriteAsync(new OperationContext(), itemValueCollection, (writeResponse) =>
            {
                if (this.Device == null || this.Controller == null)
                {
                    return;
                }
                if (writeResponse.Status.Code == StatusCode.Good.Code)
                {
                    this.Device.ShowUserDialog("res_AcknowledgeAllAlarmsMsg", "res_Alerts", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1, false);
                    if (this.Controller.ParentWindow != null)
                    {
                        var win = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(win);
                    }
                }
                else
                {
                    if (this.Device == null || this.Controller == null)
                    {
                        return;
                    }
                    this.Controller.HandleErrorWarningMessages(writeResponse);
                }
            });

            // After a click the handler is detached from the button, so a later click on the same
            // button does not send the acknowledge write again until the next alert update.
            Button ackButton = sender as Button;
            if (ackButton != null)
            {
                ackButton.Click -= OnAckAllAlerts;
            }
        }

        protected override IWidgetController CreateDeviceWidget()
        {
            return new DTMAlertWidgetController(this.Device, this.Device.Logger);
        }

        /// <summary>
        /// The controller's AlertWidget link is set before Subscribe, so updates arriving through
        /// OnSubscribe can reach ShowAlert. The cast relies on Controller being the
        /// DTMAlertWidgetController that CreateDeviceWidget returns.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            imgNoAlerts.Source = GetImageSource("NoActiveAlerts.gif");
            // The texts are set only when the device has a resource provider; otherwise they are
            // left unchanged.
            if (this.Device != null && this.Device.ResourceProvider != null)
            {
                txtInProgress.Text = this.Device.ResourceProvider.GetString("res_AlertsReadingInProgress");
                btnAckAllAlerts.Content = this.Controller.ResourceProvider.GetString("res_AcknowdgeAllAlerts");
                ackAlertMsg.Text = this.Controller.ResourceProvider.GetString("res_AcknowdgeAllAlertsSimultaneously");
            }
            _AlertWidgetController = this.Controller as DTMAlertWidgetController;
            _AlertWidgetController.AlertWidget = this;
            this.Controller.Initialize();
            this.Controller.Subscribe();
            InitializeAlerts();
        }

        /// <summary>
        /// Builds one DTMAlertGroup per configured group. The first pass picks the dynamic
        /// definition, which is the last child whose Group is not "Static". That definition is not
        /// shown as a group of its own; instead its alerts are appended to every other group.
        /// Example: children StaticA, StaticB and Dyn give two groups, StaticA and StaticB, each
        /// holding its own alerts followed by Dyn's alerts.
        /// </summary>
        private void InitializeAlerts()
        {
            if (this.Device != null && this.Device.DeviceConfiguration != null)
            {
                DTMAlertGroupDefinition dynamicAlertGroupDefinition = null;

                Section alertRootSection = ((SOLRELIO.Configuration.Configuration)this.Device.DeviceConfiguration).GetSection("dtmAlertSection");
                if (alertRootSection != null)
                {
                    foreach (IConfigurationElement item in alertRootSection.Children)
                    {
                        //To get the dynamic group alert defnitions
                        DTMAlertGroupDefinition dynmAlertGroupDef = (DTMAlertGroupDefinition)item;
                        if (dynmAlertGroupDef != null && dynmAlertGroupDef.Group != "Static")
                        {
                            dynamicAlertGroupDefinition = dynmAlertGroupDef;
                        }
                    }

                    foreach (IConfigurationElement item in alertRootSection.Children)
                    {
                        DTMAlertGroupDefinition alertGroupDef = (DTMAlertGroupDefinition)item;
                        if (alertGroupDef != null && alertGroupDef != dynamicAlertGroupDefinition)
                        {
                            DTMAlertGroup alertGroup = CreateDTMAlertGroup(alertGroupDef, dynamicAlertGroupDefinition);
                            // Hidden groups are still added, with GroupVisible set to Collapsed,
                            // so UpdateAlerts still passes them each result set.
                            if (alertGroupDef.Visible)
                            {
                                alertGroup.GroupVisible = Visibility.Visible;
                            }
                            else
                            {
                                alertGroup.GroupVisible = Visibility.Collapsed;
                            }

                            ViewModel.GroupCollection.Add(alertGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the group name from the definition and uses it as the resource key for
        /// DisplayText. Static alerts come first with IsDynamic false, then the dynamic
        /// definition's alerts with IsDynamic true. For each alert the controller creates or reuses
        /// a bindable data item with the alert's name.
        /// </summary>
        private DTMAlertGroup CreateDTMAlertGroup(DTMAlertGroupDefinition alertGroupDefinition, DTMAlertGroupDefinition dynamicAlertGroupDefinition = null)
        {
            DTMAlertGroup alertGroup = new DTMAlertGroup(this.Device.Logger);
            alertGroup.GroupName = alertGroupDefinition.Name;
            alertGroup.DisplayText = this.Device.ResourceProvider.GetString(alertGroup.GroupName);
            alertGroup.Value = alertGroupDefinition.Value;
            alertGroup.IsDynamic = alertGroupDefinition.Group != "Static";

            foreach (IConfigurationElement item in alertGroupDefinition.Children)
            {
                DTMAlertDefinition alertDef = (DTMAlertDefinition)item;
                if (alertDef != null)
                {
                    DTMAlert alert = new DTMAlert(alertDef, this.Device, this.Device.Logger);
                    alert.IsDynamic = false;
                    alertGroup.Alerts.Add(alert);
                    this.Controller.GetOrCreateBindableDataItem(alertDef.Name);
                }
            }

            if (dynamicAlertGroupDefinition != null)
            {
                //To Add for setting the dynamic flag 
                foreach (IConfigurationElement item in dynamicAlertGroupDefinition.Children)
                {
                    DTMAlertDefinition alertDef = (DTMAlertDefinition)item;
                    if (alertDef != null)
                    {
                        DTMAlert alert = new DTMAlert(alertDef, this.Device, this.Device.Logger);
                        alert.IsDynamic = true;
                        alertGroup.Alerts.Add(alert);
                        this.Controller.GetOrCreateBindableDataItem(alertDef.Name);
                    }
                }
            }

            return alertGroup;
        }

        /// <summary>
        /// Deactivates the content of every alert in every group before the base deactivation;
        /// alerts without AlertContent are skipped.
        /// </summary>
        public override void DeactivateWidget()
        {
            if (ViewModel != null)
            {
                if (ViewModel.GroupCollection != null)
                {
                    foreach (DTMAlertGroup alertGroup in ViewModel.GroupCollection)
                    {
                        if (alertGroup.Alerts.Count > 0)
                        {
                            foreach (DTMAlert alert in alertGroup.Alerts)
                            {
                                if (alert.AlertContent != null)
                                {
                                    alert.AlertContent.DeactivateWidget();
                                }
                            }
                        }
                    }
                }
            }
            base.DeactivateWidget();
        }

        /// <summary>
        /// Called from the controller's OnSubscribe, possibly on a non-UI thread. Dispatcher.Invoke
        /// runs UpdateAlerts synchronously on the UI thread, so the caller waits for the refresh to
        /// finish.
        /// </summary>
        internal void ShowAlert(SubscriptionEvent eventArgs)
        {
            if (this.Dispatcher.CheckAccess())
            {
                UpdateAlerts(eventArgs);
            }
            else
            {
                this.Dispatcher.Invoke(delegate
             {
                 UpdateAlerts(eventArgs);
             });
            }
        }

        /// <summary>
        /// A missing event, response or result collection only shows the read-failed text and
        /// leaves the panels as they are.
        /// </summary>
        private void UpdateAlerts(SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                txtInProgress.Text = this.Device.ResourceProvider.GetString("res_AlertsReadFailed");
                return;
            }

            ItemValueResultCollection results = eventArgs.Response.ResultCollection;
            DTMAlertGroup alertGroup = null;
            if (ViewModel != null)
            {
                if (ViewModel.GroupCollection != null)
                {
                    foreach (DTMAlertGroup item in ViewModel.GroupCollection)
                    {
                        if (item != null)
                        {
                            item.UpdateAlerts(results);
                        }
                    }

                    // The first group in configuration order whose Visible is Visible decides the
                    // layout.
                    alertGroup = ViewModel.GroupCollection.ToList().Where(AG => AG.Visible == Visibility.Visible).FirstOrDefault();
                }
            }

            // The list is shown only if that group's GroupVisible is also Visible. Otherwise, or
            // when no group matches, the no-alerts panel is shown. The in-progress text is hidden
            // in both cases.
            if (alertGroup != null && alertGroup.GroupVisible == Visibility.Visible)
            {
                stkAlerts.Visibility = Visibility.Visible;
                // Observers get a disabled button. Removing the handler before adding it keeps
                // exactly one OnAckAllAlerts handler, whether or not a click has already detached
                // it.
                btnAckAllAlerts.IsEnabled = !this.Device.IsObserver();
                btnAckAllAlerts.Click -= OnAckAllAlerts;
                btnAckAllAlerts.Click += OnAckAllAlerts;
                stkNoAlerts.Visibility = Visibility.Collapsed;
                txtInProgress.Visibility = Visibility.Collapsed;
            }
            else
            {
                stkNoAlerts.Visibility = Visibility.Visible;
                stkAlerts.Visibility = Visibility.Collapsed;
                txtInProgress.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads an image file from the device package. It returns null when there is no device,
        /// package or stream, and logs only the missing stream. Freeze makes the bitmap read-only
        /// so other threads can use it. The stream is handed to the bitmap and is not closed here.
        /// </summary>
        private ImageSource GetImageSource(string resource)
        {
            if (this.Device == null || this.Device.Package == null)
            {
                return null;
            }
            Stream imageStream = this.Device.Package.GetFileStream(resource);
            if (imageStream != null)
            {
                BitmapImage imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.CacheOption = BitmapCacheOption.None;
                imageSource.StreamSource = imageStream;
                imageSource.EndInit();
                imageSource.Freeze();
                return imageSource;
            }

            _Log.Error(string.Format("1600DTM AlertWidget::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", resource));
            return null;
        }

        /// <summary>
        /// All cleanup sits under the ViewModel null check, and ViewModel is set to null at the
        /// end, so a second Dispose only reaches the base call.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (ViewModel != null)
                {
                    this.PreviewMouseWheel -= OnPreviewMouseWheel;
                    if (_LinkBtn != null)
                    {
                        _LinkBtn.Click -= OnLinkWidget;
                    }
                    ViewModel.Dispose();
                    ViewModel = null;
                    _AlertWidgetController = null;
                }
            }
            base.Dispose(isDisposable);
        }

        /// <summary>
        /// Runs only while the controller is dirty. Each hot DataItem gets Value reset to
        /// DeviceValue when both are non-null, then loses its hot flag and validation error. Items
        /// that are not DataItem are skipped.
        /// </summary>
        public void ClearHotItems()
        {
            if (this.Controller != null && this.Controller.IsDirty)
            {
                foreach (IDataItem item in this.Controller.BindableItemCollection)
                {
                    DataItem dataItem = item as DataItem;
                    if (dataItem != null)
                    {
                        if (dataItem.IsHot)
                        {
                            if (dataItem.DeviceValue != null && dataItem.Value != null)
                            {
                                dataItem.Value = dataItem.DeviceValue;
                            }

                            dataItem.IsHot = false;
                            dataItem.ValidationError = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Enabled on the widget the controller points to. Off the UI thread the change is
        /// queued with BeginInvoke and the method returns at once. Nothing happens while the
        /// controller link is unset.
        /// </summary>
        public override void SetEnableState(bool state)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (_AlertWidgetController != null && _AlertWidgetController.AlertWidget != null)
                {
                    _AlertWidgetController.AlertWidget.Enabled = state;
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (_AlertWidgetController != null && _AlertWidgetController.AlertWidget != null)
                    {
                        _AlertWidgetController.AlertWidget.Enabled = state;
                    }
                }));
            }
        }

        #endregion Methods
    }
}
