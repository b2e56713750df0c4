/*
 * Shows a device's active alerts in five list boxes, one per alert group (failed, maintenance,
 * advisory, function check and out of specification), each inside an expander, and lets the user
 * acknowledge alerts or run the actions configured for them. Initialize hands this widget to its
 * AlertDeviceWidget controller, creates data items for the failed group's alert definitions,
 * subscribes, and opens in the detailed view. The public entry points showAlert and OnSubscribe,
 * and most UI setters, check the dispatcher and re-invoke themselves synchronously on the UI
 * thread when called from another thread. User actions end in Controller.ExecuteOperation with an
 * operation name taken from the alert's definition or an action definition, usually followed by a
 * refresh of all five lists.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Localization;

namespace SOLRELIO.Controls
{
    public partial class AlertWidget : WidgetControl, ILocalizable
    {
        /// <summary>
        /// Typed reference to the controller, assigned in Initialize to the same object as
        /// Controller.
        /// </summary>
        private AlertDeviceWidget _AlertDeviceWidget = null;
        /// <summary>
        /// Typed view over the base Definition; the getter returns null when Definition is not a
        /// WidgetDefinition, because it uses an "as" cast.
        /// </summary>
        public WidgetDefinition WidgetDefinition
        {
            get
            {
                return Definition as WidgetDefinition;
            }
            set
            {
                Definition = value;
            }
        }

        public AlertWidget()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize casts Controller back to AlertDeviceWidget, so the controller type created
        /// here and that cast must stay in step.
        /// </summary>
        protected override IWidgetController CreateDeviceWidget()
        {
            return new AlertDeviceWidget((Device));
        }

        /// <summary>
        /// Assigns fixed captions; BtnView's caption set here is replaced in Initialize by
        /// ShowDetailedView with the localized "Overview" string.
        /// </summary>
        private void ApplyLables()
        {
            BtnView.Content = "DetailView";

            TxtblkNoAlerts.Text = "NoActiveAlerts";
            LblMessageInfo.Content = "NoActiveAlerts";
            TxtStatus.Text = "LoadingAlerts";
            BtnAckAll.Content = "AckAll";

            // Chained assignment: all five groups share the same caption for their active column,
            // and the next line does the same for the acknowledge column.
            OutOfSpecificationAlertNoActive.Text = FunctionCheckAlertNoActive.Text = CritcalAlertNoActive.Text = MainTxtNoActive.Text = AdvisoryTxtNoActive.Text = "Active";
            OutOfSpecificationAlertNoAck.Text = FunctionCheckAlertNoAck.Text = CritcalAlertNoAck.Text = MainTxtNoAck.Text = AdvisoryTxtNoAck.Text = "AcknowledgeState";
        }

        public override void Initialize()
        {
            base.Initialize();

            // If Controller is not an AlertDeviceWidget, the cast yields null and the next line
            // throws a NullReferenceException.
            AlertDeviceWidget DeviceWidget = Controller as AlertDeviceWidget;
            DeviceWidget.AlertWidget = this;
            _AlertDeviceWidget = DeviceWidget;
            // The acknowledge-all button is shown only when the widget definition sets LoadAckAll.
            if (Controller.Definition.LoadAckAll)
            {
                BtnAckAll.Visibility = Visibility.Visible;
            }
            else
            {
                BtnAckAll.Visibility = Visibility.Collapsed;
            }
            Controller.Initialize();
            ApplyLables();

            // Any exception while looking up the failed group or creating its data items is logged
            // and swallowed, so Subscribe and the view setup below still run.
            try
            {
                AlertGroupDefinition definition = Controller.Device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget");
                if (definition != null)
                {
                    foreach (var alert in definition.Children)
                    {
                        // Only AlertDefinition children get data items; other child kinds in the
                        // group are skipped.
                        if (alert is AlertDefinition)
                        {
                            DeviceWidget.GetORCreateDataItem(alert as AlertDefinition);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }

            Controller.Subscribe();
            // The widget always starts in the detailed view; the BtnView toggle's Checked and
            // Unchecked handlers switch between the two views afterwards.
            ShowDetailedView();
        }
        private delegate void SubscribeDelegate(SOLRELIO.Client.SubscriptionEvent eventArgs);

        private void btnView_Checked(object sender, RoutedEventArgs e)
        {
            ShowDetailedView();
        }

        private void btnView_Unchecked(object sender, RoutedEventArgs e)
        {
            ShowShortView();
        }

        /// <summary>
        /// The checkbox's Tag carries the Alert, and the operation run is named by its definition's
        /// AcknowledgeItemName. The box is disabled only when ExecuteOperation returns true, so a
        /// failed acknowledge leaves it clickable, and the lists refresh in either case.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = e.OriginalSource as CheckBox;
            (sender as CheckBox).Focus();
            var alert = checkBox.Tag as Alert;
            string alertcondition = alert.Definition.AcknowledgeItemName.ToString();
            if (Controller.ExecuteOperation(alertcondition))
            {
                checkBox.IsEnabled = false;
            }
            AlertRefresh();
        }

        /// <summary>
        /// The event arguments are ignored; every subscription event causes a full refresh of the
        /// five lists, which AlertRefresh moves onto the UI thread when needed.
        /// </summary>
        public void OnSubscribe(SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            AlertRefresh();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            OnRequestCloseDeviceWidget();
        }

        /// <summary>
        /// Despite its name, this handler acts only when the sender is a Button; any other sender
        /// returns without running the acknowledge-all operation.
        /// </summary>
        private void checkBoxAckAll_Checked(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            button.Focus();
            Controller.ExecuteOperation("AcknowledgeAllOperation");
            AlertRefresh();
        }

        private delegate void AlertRefreshDelegate();
        /// <summary>
        /// Re-renders the five lists from their current items without changing their data. Off the
        /// UI thread it calls itself through Dispatcher.Invoke, which blocks the caller until the
        /// refresh has run.
        /// </summary>
        private void AlertRefresh()
        {
            if (Dispatcher.CheckAccess())
            {
                CritcalAlertList.Items.Refresh();
                MaintenanceAlertList.Items.Refresh();
                AdvisoryAlertList.Items.Refresh();
                FunctionCheckAlertList.Items.Refresh();
                OutOfSpecificationAlertList.Items.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertRefreshDelegate(AlertRefresh));
            }
        }

        /// <summary>
        /// Sets the checkbox caption from the alert's Acknowledged flag when the box loads, using
        /// the device's localized "Acknowledged" or "Acknowledge" string.
        /// </summary>
        private void chkAcknowledge_Loaded(object sender, RoutedEventArgs e)
        {
            var chkAcknowledge = sender as CheckBox;
            var alert = chkAcknowledge.Tag as Alert;
            if (alert.Acknowledged)
            {
                chkAcknowledge.Content = Device.ResourceProvider.GetString("Acknowledged");
            }
            else
            {
                chkAcknowledge.Content = Device.ResourceProvider.GetString("Acknowledge");
            }
        }

        private delegate void SetAlertPannelVisibilityDelegate(System.Windows.Visibility visibility);
        /// <summary>
        /// Same dispatcher pattern as AlertRefresh: the visibility is applied directly on the UI
        /// thread, otherwise passed through a synchronous Invoke.
        /// </summary>
        private void SetAlertPannelVisibilility(System.Windows.Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                AlertPannel.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetAlertPannelVisibilityDelegate(SetAlertPannelVisibilility), visibility);
            }
        }

        private delegate void SetMessageInfoVisibilityDelegate(System.Windows.Visibility visibility);
        private void SetMessageInfoVisibilility(System.Windows.Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                LblMessageInfo.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetMessageInfoVisibilityDelegate(SetMessageInfoVisibilility), visibility);
            }
        }

        private delegate void SetCheckAllDelegate(bool isChecked);
        public void SetCheckAckAll(bool isChecked)
        {
            if (!BtnAckAll.Dispatcher.CheckAccess())
            {
                BtnAckAll.Dispatcher.Invoke(DispatcherPriority.Normal, new SetCheckAllDelegate(SetCheckAckAll), isChecked);
            }
        }

        private delegate void SetVisibilityDelegate();
        /// <summary>
        /// Swaps the loading status text for the button strip and the list border; showAlert calls
        /// it only when it receives at least one group.
        /// </summary>
        private void SetVisibilility()
        {
            if (this.Dispatcher.CheckAccess())
            {
                TxtStatus.Visibility = Visibility.Collapsed;
                stkButtons.Visibility = Visibility.Visible;
                BdrListBox.Visibility = Visibility.Visible;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetVisibilityDelegate(SetVisibilility));
            }
        }

        /// <summary>
        /// Short view makes the advisory, maintenance and critical grids visible and uses the short
        /// item template in all five lists; the button caption then offers the detailed view.
        /// </summary>
        private void ShowShortView()
        {
            AdvisoryAlertGrd.Visibility = MaintenanceAlertGrd.Visibility = CritcalAlertgGrd.Visibility = Visibility.Visible;

            AdvisoryAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;
            MaintenanceAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;
            CritcalAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;
            FunctionCheckAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;
            OutOfSpecificationAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;
            BtnView.Content = Device.ResourceProvider.GetString("DetailView");

        }

        /// <summary>
        /// Hidden, not Collapsed, keeps the three grids' layout space while they are invisible; all
        /// five lists switch to the detail template and the button caption offers the overview.
        /// </summary>
        private void ShowDetailedView()
        {
            AdvisoryAlertGrd.Visibility = MaintenanceAlertGrd.Visibility = CritcalAlertgGrd.Visibility = Visibility.Hidden;

            CritcalAlertList.ItemTemplate = this.FindResource("AlertTemplateDetailView") as DataTemplate;
            AdvisoryAlertList.ItemTemplate = this.FindResource("AlertTemplateDetailView") as DataTemplate;
            MaintenanceAlertList.ItemTemplate = this.FindResource("AlertTemplateDetailView") as DataTemplate;
            FunctionCheckAlertList.ItemTemplate = this.FindResource("AlertTemplateDetailView") as DataTemplate;
            OutOfSpecificationAlertList.ItemTemplate = this.FindResource("AlertTemplateDetailView") as DataTemplate;
            BtnView.Content = Device.ResourceProvider.GetString("Overview");
        }

        /// <summary>
        /// Flips the alert's expanded flag and refreshes the lists. Only when the alert is now
        /// expanded are its active conditions loaded, by passing UpdateAlertCondition a one-item
        /// collection.
        /// </summary>
        private void TBtnDetailExp_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            var alert = btn.Tag as Alert;
            if (alert != null)
            {
                alert.IsAlertExpand = !alert.IsAlertExpand;
                AlertRefresh();
                var alertCollection = new AlertCollection();
                alertCollection.Add(alert);
                if (alert.IsAlertExpand)
                {
                    UpdateAlertCondition(alertCollection);
                }
            }
        }

        private delegate void UpdateAlertCollectionDelegate(AlertGroup Group, ListBox listbox, Expander expander);
        /// <summary>
        /// DataContext is cleared and the list refreshed before the group is reassigned, so
        /// bindings are rebuilt even when the same group instance is passed again, since WPF raises
        /// no change for an identical DataContext. The header is the alert count plus the group
        /// text, for example 3 alerts in a group shown as "Critical" give "3 Critical".
        /// </summary>
        private void UpdateAlertCollection(AlertGroup Group, ListBox listbox, Expander expander)
        {
            if (this.Dispatcher.CheckAccess())
            {
                listbox.DataContext = null;
                listbox.Items.Refresh();
                expander.Visibility = Visibility.Visible;
                expander.Header = Group.Alerts.Count + " " + Group.DisplayText.ToString();
                listbox.DataContext = Group;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateAlertCollectionDelegate(UpdateAlertCollection), Group, listbox, expander);
            }
        }

        private delegate void ShowAleartDelegate(AlertGroupCollection groupCollection);

        /// <summary>
        /// With at least one group, each of the five fixed keys is matched to its list and
        /// expander, and a missing key collapses that expander. An exception while updating any
        /// group is logged and stops the remaining groups, but the panel is still shown. An empty
        /// collection hides the panel and shows the no-alerts message; SetVisibilility is not
        /// called then, so the loading text keeps its current visibility.
        /// </summary>
        public void showAlert(AlertGroupCollection groupCollection)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (groupCollection.Count > 0)
                {
                    try
                    {
                        if (groupCollection.Contains("AlertFailedWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertFailedWidget"], CritcalAlertList, CritcalAlertExp);
                        }
                        else
                        {
                            CritcalAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertMaintenanceWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertMaintenanceWidget"], MaintenanceAlertList, MaintenanceAlertExp);
                        }
                        else
                        {
                            MaintenanceAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertAdvisoryWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertAdvisoryWidget"], AdvisoryAlertList, AdvisoryAlertExp);
                        }
                        else
                        {
                            AdvisoryAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertFunctionCheckWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertFunctionCheckWidget"], FunctionCheckAlertList, FunctionCheckAlertExp);
                        }
                        else
                        {
                            FunctionCheckAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertOutofSpecificationWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertOutofSpecificationWidget"], OutOfSpecificationAlertList, OutOfSpecificationAlertExp);
                        }
                        else
                        {
                            OutOfSpecificationAlertExp.Visibility = Visibility.Collapsed;
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Error("Exception occurred while Alert genrated", e);
                    }
                    SetVisibilility();
                    SetAlertPannelVisibilility(Visibility.Visible);
                    SetMessageInfoVisibilility(Visibility.Collapsed);
                }
                else
                {
                    SetAlertPannelVisibilility(Visibility.Collapsed);
                    SetMessageInfoVisibilility(Visibility.Visible);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowAleartDelegate(showAlert), groupCollection);
            }
        }

        /// <summary>
        /// For each expanded alert, reads all of its alert-condition items in one Device.Read and
        /// stores an Alert for each condition whose value is set. Collapsed alerts are skipped, and
        /// when the read status is not good, LstAlertCondition keeps its previous value.
        /// </summary>
        public void UpdateAlertCondition(AlertCollection alertCollection)
        {
            foreach (var item in alertCollection)
            {
                if (item.IsAlertExpand)
                {
                    // The variable definition must be an FDAVariableDefinition, because the next
                    // line dereferences the result of the cast.
                    FDAVariableDefinition definition = Device.GetVariableDefinition(item.Name) as FDAVariableDefinition;
                    AlertConditionsDefinition alertConditions = definition.GetElement("AlertConditions") as AlertConditionsDefinition;
                    if (alertConditions != null && alertConditions.Children.Count > 0)
                    {
                        ItemValueResultCollection results = new ItemValueResultCollection();
                        DiagnosticInfoCollection errors = new DiagnosticInfoCollection();
                        SOLRELIO.Data.ItemCollection itemCollection = new SOLRELIO.Data.ItemCollection();
                        foreach (AlertConditionDefinition Alertdefinition in alertConditions.Children)
                        {
                            itemCollection.Add(new Item(Alertdefinition.Name));
                        }
                        StatusCode scode = Device.Read(new OperationContext(), itemCollection, out results, out errors);
                        if (StatusCode.IsGood(scode))
                        {
                            List<ItemValueResult> filteredList = new List<ItemValueResult>();

                            // A condition counts as active when its value text is "1" or "true" in
                            // any letter case; for example values 1, "False" and True for
                            // conditions A, B and C keep A and C.
                            filteredList = results.Where(itemvalue => itemvalue.Value.ToString() == "1" || itemvalue.Value.ToString().ToLower() == "true").ToList();
                            var alertList = new List<Alert>();
                            foreach (var ItemValue in filteredList)
                            {
                                // Only result names that map back to a condition definition
                                // produce an Alert; any others are dropped.
                                AlertConditionDefinition def = alertConditions.GetElement(ItemValue.Name) as AlertConditionDefinition;
                                if (def != null)
                                {
                                    Alert alert = new Alert(def, Device);
                                    alertList.Add(alert);
                                }
                            }
                            item.LstAlertCondition = alertList;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The button's Tag holds an AlertActionDefinition. When its ButtonType equals the
        /// localized "Acknowledge" string, the definition's Name is run as the operation and the
        /// button is disabled; otherwise its Action string is run. The comparison is with localized
        /// text, so ButtonType has to match the string for the current culture.
        /// </summary>
        private void lstButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            (e.OriginalSource as Button).Focus();
            var alertActionDefintion = button.Tag as AlertActionDefinition;
            string action = string.Empty;
            if (alertActionDefintion.ButtonType != "" && alertActionDefintion.ButtonType == Device.ResourceProvider.GetString("Acknowledge"))
            {
                action = alertActionDefintion.Name;
                button.IsEnabled = false;
            }
            else
            {
                action = alertActionDefintion.Action;
            }
            Controller.ExecuteOperation(action);
        }

        /// <summary>
        /// Looks up the AlertActions of the alert's variable and runs every action whose Name
        /// equals the alert's Name, using the same acknowledge rule as lstButton_Click. Several
        /// matching entries run several operations in child order, and no refresh follows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            var alert = button.Tag as Alert;

            if (alert != null)
            {
                FDAVariableDefinition definition = Device.GetVariableDefinition(alert.Definition.Name) as FDAVariableDefinition;
                AlertActionsDefinition alertActions = definition.GetElement("AlertActions") as AlertActionsDefinition;
                if(alertActions != null)
                {
                    foreach (AlertActionDefinition alertActionDefintion in alertActions.Children)
                    {
                        if (alert.Name == alertActionDefintion.Name)
                        {
                            string action = string.Empty;
                            if (alertActionDefintion.ButtonType != "" && alertActionDefintion.ButtonType == Device.ResourceProvider.GetString("Acknowledge"))
                            {
                                action = alertActionDefintion.Name;
                                button.IsEnabled = false;
                            }
                            else
                            {
                                action = alertActionDefintion.Action;
                            }
                            Controller.ExecuteOperation(action);
                        }
                    }
                }
            }
        }

        public void OnCultureChanged(string culture)
        {
        }
    }
}
