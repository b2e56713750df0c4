/*
 * Shows device alerts grouped as the device configuration describes, and keeps them current from
 * subscription events. Initialize wires a DTMAlertWidgetController to this widget, subscribes it
 * and builds one DTMAlertGroup per configured group, merging a shared dynamic alert group into
 * each. Subscription data arrives through ShowAlert, which moves onto the UI thread, lets each
 * group refresh itself and shows the alert panel when any group is visible. Button handlers
 * acknowledge all alerts by writing a diagnostic code or open a linked use case, while
 * DeactivateWidget and Dispose tear down the per-alert content and event hooks.
 */
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLRELIO.DTM5700BL
{
    public partial class AlertsConditionWidget : Controls.WidgetControl, ILocalizable
    {
        /// <summary>
        /// Typed copy of Controller taken in Initialize; SetEnableState reads it and Dispose clears
        /// it.
        /// </summary>
        private DTMAlertWidgetController _AlertWidgetController;
        /// <summary>
        /// Last link button clicked; Dispose uses it to detach OnLinkWidget from that one button
        /// only.
        /// </summary>
        private Button _LinkBtn;
        /// <summary>
        /// OnLinkWidget logs an exception only when this is non-null.
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log;
        /// <summary>
        /// Backing delegate for PropertyChanged.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        #region Interface implementation

        /// <summary>
        /// Create notification that an input property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Create event notification that the specified property has changed.
        /// </summary>
        /// <param name="info"></param>
        protected void OnPropertyChanged(string info)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // meanwhile cannot turn it null between the check and the call.
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting this raises PropertyChanged for "ViewModel"; the constructor assigns the field
        /// directly, so the first view model is created without a notification.
        /// </summary>
        public AlertWidgetViewModel ViewModel
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("ViewModel");
            }
        }
       
        #endregion

        #region Constructor
        public AlertsConditionWidget()
        {
            this.InitializeComponent();

            this.PreviewMouseWheel += OnPreviewMouseWheel;

            // The view model exists before Initialize, so InitializeAlerts can fill its
            // GroupCollection, and stkAlerts binds to it here.
            _ViewModel = new AlertWidgetViewModel(Logger);
            stkAlerts.DataContext = ViewModel;
        }

       
        #endregion

        /// <summary>
        /// Wheel input over the widget is marked handled, so the original event does not go on to
        /// inner controls, and a new MouseWheel event with the same device, timestamp and delta is
        /// raised on srlAlerts to scroll the alert list.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            arg.RoutedEvent = MouseWheelEvent;
            srlAlerts.RaiseEvent(arg);
        }

        /// <summary>
        /// Required by ILocalizable; nothing is refreshed on a culture change, and txtInProgress
        /// keeps the text set in Initialize.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }

        #region Widget Link Event
        /// <summary>
        /// Onclick Link Button : launch the linked use case.
        /// </summary>

        private void OnLinkWidget(object sender, RoutedEventArgs e)
        {
            try
            {
                _LinkBtn = sender as Button;

                if (_LinkBtn != null)
                {
                    // The button's Tag is expected to hold an AlertLink naming the use case to
                    // launch.
                    AlertLink link = _LinkBtn.Tag as AlertLink;
                    // The widget is deactivated while the linked use case is launched and
                    // reactivated afterwards; if the launch throws, ActivateWidget is not reached
                    // and the exception only goes to the log.
                    DeactivateWidget();
                    this.Device.LaunchUseCase(link.WidgetLink);
                    ActivateWidget();
                }
            }
            catch (Exception ex)
            {
                if (_Log != null)
                {
                    _Log.Fatal("Exception in OnLinkWidget " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Acknowledge all alerts
        /// </summary>
        private void OnAckAllAlerts(object sender, RoutedEventArgs e)
        {
            //acknowledge
            SOLRELIO.Data.ItemValueCollection itemValues = new Data.ItemValueCollection();
            // The acknowledge request is a single write of the DiagnosticCode item with value 2.
            SOLRELIO.Data.ItemValue itemValue = new Data.ItemValue
            {
                Name = "DiagnosticCode",
                Value = 2,
            };

            itemValues.Add(itemValue);
            // The callback handles the write's answer; the button's handler is reattached through
            // Dispatcher.BeginInvoke so the button is touched on its own thread.
            Controller.AsyncIO.WriteAsync(new Common.OperationContext(), itemValues, (SOLRELIO.Client.WriteResponse writeResponse) => {
                // If the widget has lost its device or controller by the time the write answers,
                // the callback does nothing more.
                if (Device == null || Controller == null) return;
                Button btnDone = sender as Button;
                if (btnDone != null)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Removing before adding keeps exactly one subscription even if the
                        // handler was already attached again.
                        btnDone.Click -= OnAckAllAlerts;
                        btnDone.Click += OnAckAllAlerts;
                    }));
                }
                // Status code 0 counts as success and shows the acknowledgement dialog; any other
                // code goes to the controller's error and warning handling.
                if (writeResponse.Status.Code == 0)
                {

                    Device.ShowUserDialog("res_AcknowledgeAllAlarmsMsg", "res_Alerts", Common.SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Information, Common.SOLRELIOMessageBoxDefaultButton.Default);
                }
                else
                {
                    Controller.HandleErrorWarningMessages(writeResponse);
                }
            });

            Button btnAcknowledge = sender as Button;
            if (btnAcknowledge != null)
            {
                // The handler detaches itself until the write completes, so further clicks on the
                // same button meanwhile send nothing.
                btnAcknowledge.Click -= OnAckAllAlerts;
            }
        }
        #endregion

        #region Controller

        /// <summary>
        /// Initialize casts Controller to DTMAlertWidgetController, so this factory has to return
        /// that type.
        /// </summary>
        protected override UI.IWidgetController CreateDeviceWidget()
        {
            return new DTMAlertWidgetController(this.Device, this.Device.Logger);
        }
        #endregion
        #region Initialize

        public override void Initialize()
        {
            base.Initialize();
            if (Device != null && Device.ResourceProvider != null)
            {
                txtInProgress.Text = Device.ResourceProvider.GetString("res_AlertsReadingInProgress");
            }
            //Get Controller
            _AlertWidgetController = Controller as DTMAlertWidgetController;
            // The controller gets its back-reference to this widget before Initialize and
            // Subscribe run on it.
            _AlertWidgetController.AlertsCondition = this;
            //Call Base initialize
            Controller.Initialize();
            //Register/Subscribe for Live Updates
            Controller.Subscribe();
            // Groups are built after subscription starts; UpdateAlerts works on whatever groups
            // exist when it runs.
            InitializeAlerts();
        }
        /// <summary>
        /// Initializes Alerts
        /// </summary>
        private void InitializeAlerts()
        {
            // Without a device configuration or a "dtmAlertSection" no groups are built and the
            // alert panel stays empty.
            if ((Device != null) && (Device.DeviceConfiguration != null))
            {

                Configuration.Section section = Device.DeviceConfiguration.GetSection("dtmAlertSection");
                if (section != null)
                {
                    Common.DTMAlertGroupDefinition dynamicAlertDefiniton = null;
                    // First pass picks the dynamic definition: every group whose Group is not
                    // "Static" qualifies and the last such one wins, so for children A (Static), B
                    // (Dynamic), C (Static) it picks B.
                    foreach (Configuration.IConfigurationElement alertDefinition in section.Children)
                    {
                        Common.DTMAlertGroupDefinition alertGroupDefinition = (Common.DTMAlertGroupDefinition)alertDefinition;
                        if (alertGroupDefinition != null)
                        {
                            if (alertGroupDefinition.Group != "Static")
                            {
                                dynamicAlertDefiniton = alertGroupDefinition;
                            }
                        }
                    }
                    // Second pass builds a DTMAlertGroup for every other definition, A and C in
                    // the example, each merged with B's alerts; B never becomes a group of its
                    // own. With no dynamic definition each group holds only its own alerts.
                    foreach (Configuration.IConfigurationElement alertDefinition in section.Children)
                    {
                        Common.DTMAlertGroupDefinition alertGroupDefinition = (Common.DTMAlertGroupDefinition)alertDefinition;
                        if ((alertGroupDefinition != null) && alertGroupDefinition != dynamicAlertDefiniton)
                        {
                            DTMAlertGroup alertGroup = CreateDTMAlertGroup(alertGroupDefinition, dynamicAlertDefiniton);
                            ViewModel.GroupCollection.Add(alertGroup);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Create DTM Alert Group from Alert Group Definition
        /// </summary>
        /// <param name="alertGroupDefinition"></param>
        /// <returns></returns>
        private DTMAlertGroup CreateDTMAlertGroup(Common.DTMAlertGroupDefinition alertGroupDefinition, Common.DTMAlertGroupDefinition dynamicAlertGroupDefinition = null)
        {
            DTMAlertGroup alertGrp = new DTMAlertGroup(this.Device.Logger);

            alertGrp.GroupName = alertGroupDefinition.Name;
            // The display text is the group name looked up as a resource key.
            alertGrp.DisplayText = this.Device.ResourceProvider.GetString(alertGrp.GroupName);
            alertGrp.Value = alertGroupDefinition.Value;

            foreach (Configuration.IConfigurationElement alertDefinition in alertGroupDefinition.Children)
            {
                Common.DTMAlertDefinition alertDef = (Common.DTMAlertDefinition)alertDefinition;
                if (alertDef != null)
                {
                    DTMAlert alert = new DTMAlert(alertDef, this.Device, this.Device.Logger);
                    if (alert != null)
                    {
                        // Each alert from the group's own definition is marked static, so the severity filter in
                        // DTMAlertGroup.UpdateAlerts is not applied to them.
                        alert.IsDynamic = false;
                        alertGrp.Alerts.Add(alert);
                    }
                    // Every configured alert name is registered with the controller as a bindable
                    // data item.
                    Controller.GetOrCreateBindableDataItem(alertDef.Name);
                }
            }

            // Dynamic alerts are appended after the group's own ones and flagged IsDynamic.
            if (dynamicAlertGroupDefinition != null)
            {
                foreach (Configuration.IConfigurationElement alertDefinition in dynamicAlertGroupDefinition.Children)
                {
                    Common.DTMAlertDefinition alertDef = (Common.DTMAlertDefinition)alertDefinition;
                    if (alertDef != null)
                    {
                        DTMAlert alert = new DTMAlert(alertDef, this.Device, this.Device.Logger);
                        alert.IsDynamic = true;
                        // A dynamic alert whose name the group already holds is not added, so the
                        // static copy stays; its data item is still registered below.
                        if (!alertGrp.Alerts.Contains(alert.Name))
                            alertGrp.Alerts.Add(alert);
                        Controller.GetOrCreateBindableDataItem(alertDef.Name);
                    }
                }
            }

            return alertGrp;
        }
        #endregion
        #region Activate,Deactivate

        /// <summary>
        /// Deactivates each alert's embedded content widget before the base deactivation;
        /// OnLinkWidget calls this around a use-case launch.
        /// </summary>
        public override void DeactivateWidget()
        {
            if ((ViewModel != null) && (ViewModel.GroupCollection != null) && (ViewModel.GroupCollection != null))
            {
                foreach (DTMAlertGroup alertGroup in ViewModel.GroupCollection)
                {
                    if (alertGroup.Alerts.Count > 0)
                    {
                        foreach (DTMAlert groupAlert in alertGroup.Alerts)
                        {
                            if (groupAlert.AlertContent != null)
                            {
                                groupAlert.AlertContent.DeactivateWidget();
                            }
                        }

                    }
                }
            }
            base.DeactivateWidget();

        }
        #endregion

        #region Update Method
        private delegate void AlertRefreshDelegate();

        /// <summary>
        ///  Show Alerts
        /// </summary>
        internal void ShowAlert(SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // Off the UI thread, Dispatcher.Invoke blocks the caller until UpdateAlerts has
            // finished on the UI thread.
            if (Dispatcher.CheckAccess())
            {
                UpdateAlerts(eventArgs);
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateAlerts(eventArgs);
                }));
            }
        }


        private System.Windows.Visibility _ShowVisibleItems = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Raises PropertyChanged for "ShowVisibleItems" on every set, even when the value is
        /// unchanged.
        /// </summary>
        public System.Windows.Visibility ShowVisibleItems
        {
            get { return _ShowVisibleItems; }
            set
            {
                _ShowVisibleItems = value;
                OnPropertyChanged("ShowVisibleItems");
            }
        }
        private void UpdateAlerts(SOLRELIO.Client.SubscriptionEvent eventArgs)
        {

            // A missing event, response or result collection leaves the display as it was.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }
            var resultCollection1 = eventArgs.Response.ResultCollection;

            DTMAlertGroup gp = null;
            if (ViewModel != null && ViewModel.GroupCollection != null)
            {
                foreach (DTMAlertGroup group in ViewModel.GroupCollection)
                {
                    // The group named "res_Others" is skipped and keeps its current state; every
                    // other group updates itself from the same result collection.
                    if ((group != null) && (group.GroupName != "res_Others"))
                    {
                        group.UpdateAlerts(resultCollection1);
                    }
                }

                // Only the existence of a visible group matters here; which one comes first is not
                // used.
                gp = ViewModel.GroupCollection.ToList<DTMAlertGroup>().Where(AG => AG.Visible == Visibility.Visible).FirstOrDefault<DTMAlertGroup>();
            }

            // stkAlerts shows only when some group is visible. txtInProgress is collapsed in both
            // branches, so the reading-in-progress text disappears after the first event with
            // results.
            if (gp != null)
            {
                stkAlerts.Visibility = Visibility.Visible;
                txtInProgress.Visibility = Visibility.Collapsed;
            }
            else
            {
                stkAlerts.Visibility = Visibility.Collapsed;
                txtInProgress.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Clear Hot bits
        /// </summary>
        public void ClearHotItems()
        {
            // Runs only when the controller reports it is dirty; each hot item gets its device
            // value back and loses its hot flag and validation error.
            if (this.Controller != null && this.Controller.IsDirty)
            {
                foreach (var item in this.Controller.BindableItemCollection)
                {
                    SOLRELIO.Data.DataItem bndItem = (SOLRELIO.Data.DataItem)item;
                    if (bndItem != null)
                    {
                        if (bndItem.IsHot == true)
                        {
                            // The value is restored only when both the device value and the
                            // current value are non-null; the hot flag and error are cleared
                            // either way.
                            if (bndItem.DeviceValue != null && bndItem.Value != null)
                            {
                                bndItem.Value = bndItem.DeviceValue;
                            }
                            bndItem.IsHot = false;
                            bndItem.ValidationError = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets Enabled on the controller's AlertWidget on the UI thread; off that thread the
        /// change is queued with BeginInvoke, so it may not have taken effect when this method
        /// returns.
        /// </summary>
        public void SetEnableState(bool state)
        {
            if (Dispatcher.CheckAccess())
            {
                if (_AlertWidgetController != null && _AlertWidgetController.AlertWidget != null)
                {
                    _AlertWidgetController.AlertWidget.Enabled = state;
                }
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                            new Action(() =>
                                            {
                                                if (_AlertWidgetController != null && _AlertWidgetController.AlertWidget != null)
                                                {
                                                    _AlertWidgetController.AlertWidget.Enabled = state;
                                                }
                                            }
                                      ));
            }
        }

        #endregion
        #region Dispose
        protected override void Dispose(bool isDisposable)
        {
            // Cleanup runs only for an explicit dispose while a view model is still present, so a
            // second call skips it; base.Dispose runs every time.
            if (isDisposable)
            {
                if (this.ViewModel != null)
                {
                    this.PreviewMouseWheel -= OnPreviewMouseWheel;
                    if (_LinkBtn != null)
                    {
                        _LinkBtn.Click -= OnLinkWidget;
                    }
                    // Setting ViewModel to null after disposing it raises PropertyChanged for
                    // "ViewModel".
                    this.ViewModel.Dispose(); this.ViewModel = null;
                    _AlertWidgetController = null;

                }
            }
            base.Dispose(isDisposable);
        }
        #endregion
        #region IConnector
        /// <summary>
        /// Backing field for ViewModel, created in the constructor and cleared in Dispose.
        /// </summary>
        private AlertWidgetViewModel _ViewModel;

        #endregion

    }
}
