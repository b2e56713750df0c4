using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// The alert conditions of the 1600E (the widget of an alert's details): the alerts of the groups of
    /// "dtmAlertSection" that the device reports active, each with its detail content and its links. It registers
    /// with its DTMAlertWidgetController (AlertsCondition), which hands it every subscription event (ShowAlert);
    /// unlike DTMAlertWidget it has no acknowledge button and no "no alerts" picture.
    /// </summary>
    public partial class AlertsConditionWidget : WidgetControl, ILocalizable
    {
        private DTMAlertWidgetController _AlertWidgetController;
        private Button _LinkBtn;

        public AlertsConditionWidget()
        {
            InitializeComponent();
            ViewModel = new DTMAlertWidgetViewModel(this.Logger);
            stkAlerts.DataContext = ViewModel;
        }

        public DTMAlertWidgetViewModel ViewModel { get; private set; }

        public void OnCultureChanged(string culture)
        {
        }

        protected override IWidgetController CreateDeviceWidget()
        {
            return new DTMAlertWidgetController(this.Device, this.Device.Logger);
        }

        /// <summary>
        /// The controller learns of this widget before it subscribes, so the first event reaches ShowAlert; the
        /// groups are built from the configuration afterwards, as DTMAlertWidget does.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (this.Device != null && this.Device.ResourceProvider != null)
            {
                txtInProgress.Text = this.Device.ResourceProvider.GetString("res_AlertsReadingInProgress");
            }
            _AlertWidgetController = this.Controller as DTMAlertWidgetController;
            _AlertWidgetController.AlertsCondition = this;
            this.Controller.Initialize();
            this.Controller.Subscribe();
            InitializeAlerts();
        }

        /// <summary>
        /// Every group of "dtmAlertSection" but the dynamic one (the last group that is not "Static"), whose alerts
        /// are added to each group.
        /// </summary>
        private void InitializeAlerts()
        {
            if (this.Device == null || this.Device.DeviceConfiguration == null)
            {
                return;
            }
            Section alertRootSection = ((SOLRELIO.Configuration.Configuration)this.Device.DeviceConfiguration).GetSection("dtmAlertSection");
            if (alertRootSection == null)
            {
                return;
            }
            DTMAlertGroupDefinition dynamicGroup = alertRootSection.Children.OfType<DTMAlertGroupDefinition>().LastOrDefault(G => G.Group != "Static");
            foreach (DTMAlertGroupDefinition groupDefinition in alertRootSection.Children.OfType<DTMAlertGroupDefinition>())
            {
                if (groupDefinition == dynamicGroup)
                {
                    continue;
                }
                DTMAlertGroup alertGroup = new DTMAlertGroup(this.Device.Logger);
                alertGroup.GroupName = groupDefinition.Name;
                alertGroup.DisplayText = this.Device.ResourceProvider.GetString(groupDefinition.Name);
                alertGroup.Value = groupDefinition.Value;
                alertGroup.IsDynamic = groupDefinition.Group != "Static";
                AddAlerts(alertGroup, groupDefinition, false);
                if (dynamicGroup != null)
                {
                    AddAlerts(alertGroup, dynamicGroup, true);
                }
                ViewModel.GroupCollection.Add(alertGroup);
            }
        }

        private void AddAlerts(DTMAlertGroup alertGroup, DTMAlertGroupDefinition groupDefinition, bool isDynamic)
        {
            foreach (DTMAlertDefinition alertDefinition in groupDefinition.Children.OfType<DTMAlertDefinition>())
            {
                DTMAlert alert = new DTMAlert(alertDefinition, this.Device, this.Device.Logger);
                alert.IsDynamic = isDynamic;
                alertGroup.Alerts.Add(alert);
                this.Controller.GetOrCreateBindableDataItem(alertDefinition.Name);
            }
        }

        /// <summary>
        /// Subscription events may come from another thread; the update runs on the dispatcher.
        /// </summary>
        internal void ShowAlert(SubscriptionEvent eventArgs)
        {
            if (this.Dispatcher.CheckAccess())
            {
                UpdateAlerts(eventArgs);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() => UpdateAlerts(eventArgs)));
            }
        }

        private void UpdateAlerts(SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                txtInProgress.Text = this.Device.ResourceProvider.GetString("res_AlertsReadFailed");
                return;
            }
            foreach (DTMAlertGroup group in ViewModel.GroupCollection)
            {
                group.UpdateAlerts(eventArgs.Response.ResultCollection);
            }
            bool anyVisible = ViewModel.GroupCollection.Any(G => G.Visible == Visibility.Visible);
            stkAlerts.Visibility = anyVisible ? Visibility.Visible : Visibility.Collapsed;
            txtInProgress.Visibility = Visibility.Collapsed;
        }

        private void OnLinkWidget(object sender, RoutedEventArgs e)
        {
            _LinkBtn = sender as Button;
            AlertLink alertLink = _LinkBtn == null ? null : _LinkBtn.Tag as AlertLink;
            if (alertLink == null)
            {
                return;
            }
            DeactivateWidget();
            this.Device.LaunchUseCase(alertLink.WidgetLink, PopupType.Visible);
            ActivateWidget();
        }

        public override void DeactivateWidget()
        {
            foreach (DTMAlert alert in ViewModel.GroupCollection.SelectMany(G => G.Alerts).Where(A => A.AlertContent != null))
            {
                alert.AlertContent.DeactivateWidget();
            }
            base.DeactivateWidget();
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable && ViewModel != null)
            {
                if (_LinkBtn != null)
                {
                    _LinkBtn.Click -= OnLinkWidget;
                }
                ViewModel.Dispose();
                ViewModel = null;
                _AlertWidgetController = null;
            }
            base.Dispose(isDisposable);
        }
    }
}
