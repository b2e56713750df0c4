/*
 * Turns the device's configured alerts into three display groups and keeps them current from
 * subscription results. Initialize creates the Failed, Maintenance and Advisory groups, builds one
 * Alert per definition found under the AlertFailedWidget configuration group, and indexes alerts
 * and definitions by active item name. Each OnSubscribe reads the active, acknowledge and severity
 * values for every alert, moves the alert into the group its severity selects and out of the
 * others, then hands each non-empty group, ordered by SortAlerts, to the AlertWidget. Initialize
 * has to run before OnSubscribe, and AlertWidget must be set before updates arrive, since both
 * rely on state set up beforehand.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SOLRELIO.Controls
{
    public class AlertDeviceWidget : WidgetController
    {
        // alert widgets
        private AlertWidget _AlertWidget;
        /// <summary>
        /// Groups keyed by GroupName; the AlertGroup property reads and replaces this same
        /// instance, so the field and the property always refer to one object.
        /// </summary>
        public AlertGroupCollection _AlertGroupCollection = new AlertGroupCollection();
        public AlertGroup _SortedAlertGroupCollection = new AlertGroup();
        public Dictionary<string, Alert> _AlertDictionary = new Dictionary<string, Alert>();
        // Dctionary with severity and group of alerts
        public Dictionary<int, string> _SeverityGroupDic;
        /// <summary>
        /// Keyed by ActiveItemName, the same keys as _AlertDictionary; OnSubscribe walks this
        /// dictionary and looks up the matching Alert in the other, so the two are filled together.
        /// </summary>
        public Dictionary<string, AlertDefinition> _AlertDefinitionDic = new Dictionary<string, AlertDefinition>();
        /// <summary>
        /// Read by ItemAckknowledged to find the group name for an acknowledged item.
        /// </summary>
        private Dictionary<string, string> _ItemToGroupDic = new Dictionary<string, string>();
        /// <summary>
        /// Hides the base Context with an IDevice-typed one; the constructor sets it after the base
        /// constructor runs, and each new Alert receives it.
        /// </summary>
        public new IDevice Context { get; set; }
        public AlertDeviceWidget(IDevice context)
            : base(context)
        {
            this.Context = context;
        }
        public AlertGroupCollection AlertGroup
        {
            get
            {
                return _AlertGroupCollection;
            }
            set
            {
                _AlertGroupCollection = value;
            }
        }
        public AlertGroup SortedAlertGroup
        {
            get
            {
                return _SortedAlertGroupCollection;
            }
            set
            {
                _SortedAlertGroupCollection = value;
            }
        }
        public AlertWidget AlertWidget
        {
            get
            {
                return _AlertWidget;
            }
            set
            {
                _AlertWidget = value;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Add Three Alert Group
            string[] alertGroups = { "AlertFailedWidget", "AlertMaintenanceWidget", "AlertAdvisoryWidget" };
            _SeverityGroupDic = new Dictionary<int, string>();
            _SeverityGroupDic.Add(0, "AlertMaintenanceWidget");
            _SeverityGroupDic.Add(1, "AlertAdvisoryWidget");
            _SeverityGroupDic.Add(2, "AlertFailedWidget");
            foreach (String alertGroup in alertGroups)
            {
                // Checking by name keeps a repeated Initialize from adding a group twice, which
                // the keyed collection would reject.
                if (!_AlertGroupCollection.Contains(alertGroup))
                {
                    AlertGroup group = new AlertGroup();
                    group.GroupName = alertGroup;
                    group.DisplayText = ResourceProvider.GetString(group.GroupName);
                    _AlertGroupCollection.Add(group);
                }
            }
            //Get Alerts from Configuration and add it to respective group
            AlertGroupDefinition failedAlerts = this.Device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget") as AlertGroupDefinition;
            foreach (IConfigurationElement item in failedAlerts.Children)
            {
                if (item is AlertDefinition)
                {
                    // Parsing each individual alerts   
                    AlertDefinition alertDefinition = item as AlertDefinition;
                    Alert alert = new Alert(alertDefinition, Context);
                    // The first child of a definition is taken as its actions; if it is not an
                    // AlertActionsDefinition the as-cast gives null and the button text loop is
                    // skipped.
                    alert.AlertActionsDefinition = alertDefinition.Children[0] as AlertActionsDefinition;
                    if (alert.AlertActionsDefinition != null && alert.AlertActionsDefinition.Children.Count > 0)
                    {
                        foreach (IConfigurationElement action in alert.AlertActionsDefinition.Children)
                        {
                            AlertActionDefinition actionDefinition = (AlertActionDefinition)action;
                            // Acknowledge buttons are localized by their ButtonType key, every
                            // other button by its Name.
                            if (actionDefinition.ButtonType != "" && actionDefinition.ButtonType == "Acknowledge")
                            {
                                actionDefinition.Text = ResourceProvider.GetString(actionDefinition.ButtonType);
                            }
                            else
                            {
                                actionDefinition.Text = ResourceProvider.GetString(actionDefinition.Name);
                            }
                        }
                    }
                    // A later definition with the same ActiveItemName replaces an earlier one in
                    // both dictionaries.
                    _AlertDictionary[alertDefinition.ActiveItemName] = alert;
                    _AlertDefinitionDic[alertDefinition.ActiveItemName] = alertDefinition;
                }
            }
        }

        public override void OnSubscribe(SubscriptionEvent eventArgs)
        {
            base.OnSubscribe(eventArgs);
            // Any exception, such as a failed cast of eventArgs to ResultValueItemsEventArgs or a
            // null AlertWidget, is logged and ends this update, leaving whatever group changes
            // were already made.
            try
            {
                // Set only when an unacknowledged alert is newly added to a group during this
                // update.
                bool isUnack = false;
                foreach (KeyValuePair<string, AlertDefinition> item in _AlertDefinitionDic)
                {
                    AlertDefinition alertDefinition = item.Value;
                    Alert alertValue = _AlertDictionary[item.Key];
                    bool isVisible = false;
                    bool isAcknowledged = false;
                    int AlertLevel = 0;
                    // Checking whether active items and rule items are available 
                    if (((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection.Contains(alertDefinition.ActiveItemName) &&
                        ((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection.Contains(alertDefinition.AcknowledgeItemName))
                    {
                        // A null active or acknowledge value skips the alert without logging; a
                        // missing item skips it with a log entry. Either way the alert keeps its
                        // previous state and group.
                        if (((ItemValue)((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection[alertDefinition.ActiveItemName]).Value == null || ((ItemValue)((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection[alertDefinition.AcknowledgeItemName]).Value == null)
                        {
                            continue;
                        }
                        isVisible = Convert.ToBoolean(((ItemValue)((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection[alertDefinition.ActiveItemName]).Value);
                        isAcknowledged = Convert.ToBoolean(((ItemValue)((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection[alertDefinition.AcknowledgeItemName]).Value);
                    }
                    else
                    {
                        Log.Error(String.Format("OnSubscribe: Alert Item {0} not available in result collection", alertDefinition.ActiveItemName));
                        continue;
                    }
                    // Severity is optional: when its name is empty, absent from the result or
                    // null, AlertLevel stays 0 and the alert goes to the Maintenance group.
                    // Convert.ToInt16 throws on non-numeric text or values outside the Int16
                    // range, which ends the whole update through the outer catch.
                    if (!string.IsNullOrEmpty(alertDefinition.SeverityItemName) &&
                        ((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection.Contains(alertDefinition.SeverityItemName) &&
                        ((ItemValue)((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection[alertDefinition.SeverityItemName]).Value != null)
                    {
                        AlertLevel = Convert.ToInt16(((ItemValue)((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection[alertDefinition.SeverityItemName]).Value);
                    }
                    else
                    {
                        Log.Error(String.Format("OnSubscribe: Alert Severity Item for  {0} not available", alertDefinition.ActiveItemName));
                    }
                    alertValue.Visible = isVisible;
                    alertValue.Acknowledged = isAcknowledged;
                    // Active mirrors the active item just as Visible does; SortAlerts orders by
                    // Active.
                    alertValue.Active = isVisible;
                    // Check whether alert is visible
                    bool includeAlert = alertValue.Visible || !alertValue.Acknowledged;
                    // Each alert goes into the one group whose key equals its severity and is
                    // removed from the other two. Example: severity 2, active and unacknowledged
                    // adds it to AlertFailedWidget, sets isUnack and removes it from Maintenance
                    // and Advisory; severity 3 matches no key and removes it from all three.
                    foreach (KeyValuePair<int, string> SeverityGroup in _SeverityGroupDic)
                    {
                        if (SeverityGroup.Key == AlertLevel && includeAlert != false)
                        {
                            // A failing IncludeIf feature check only prevents adding; an alert
                            // already in the group stays there. The Name check keeps one copy per
                            // group across updates.
                            if ((
                                (String.IsNullOrEmpty(alertDefinition.IncludeIf)) || (Context.IsFeatureSetMatch(alertDefinition.IncludeIf))) &&
                                !_AlertGroupCollection[SeverityGroup.Value].Alerts.Contains(alertValue.Name))
                            {
                                _AlertGroupCollection[SeverityGroup.Value].Alerts.Add(alertValue);
                                if (alertValue.Acknowledged == false)
                                {
                                    isUnack = true;
                                }
                            }
                        }
                        else
                        {
                            if (_AlertGroupCollection[SeverityGroup.Value].Alerts.Contains(alertValue.Name))
                                _AlertGroupCollection[SeverityGroup.Value].Alerts.Remove(alertValue);
                        }
                    }
                }
                // Groups with no alerts are left out, so the widget receives only non-empty
                // groups, in collection order.
                AlertGroupCollection sortedGroups = new AlertGroupCollection();
                foreach (AlertGroup alertGroup in _AlertGroupCollection)
                {
                    if (alertGroup.Alerts != null && alertGroup.Alerts.Count > 0)
                    {
                        // The label is read from resources again on every update.
                        alertGroup.DisplayText = ResourceProvider.GetString(alertGroup.GroupName);
                        // Sorting active alerts
                        AlertGroup sortedGroup = SortAlerts(alertGroup);
                        // The widget gets each sorted group's alerts before showAlert receives the
                        // full list of groups.
                        _AlertWidget.UpdateAlertCondition(sortedGroup.Alerts);
                        sortedGroups.Add(sortedGroup);
                    }
                }

                // To display the default instructions after showing all the alerts
                _AlertWidget.showAlert(sortedGroups);
                // This only clears the acknowledge-all check; it is not set back to true here.
                if (isUnack)
                {
                    _AlertWidget.SetCheckAckAll(false);
                }
                // Forwarded last, after the widget already has the new groups.
                _AlertWidget.OnSubscribe(eventArgs);
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }

        }

        /// <summary>
        ///  This function returns a alert group sorted according to the conditions given
        /// </summary>
        /// <param name="alertGroup"></param>
        /// <returns></returns>
        internal AlertGroup SortAlerts(AlertGroup alertGroup)
        {
            // Builds a new group and leaves the input group's Alerts unchanged. Order is active
            // unacknowledged, then inactive unacknowledged, then active acknowledged, each by
            // Name; inactive acknowledged alerts are dropped. Example: B active and
            // unacknowledged, A inactive and unacknowledged, C active and acknowledged gives B, A,
            // C.
            AlertGroup SortedAlertGroup = new AlertGroup();
            SortedAlertGroup.GroupName = alertGroup.GroupName;
            SortedAlertGroup.DisplayText = alertGroup.DisplayText;
            try
            {
                var activeUnacknowledged = new List<Alert>();
                var activeAcknowledged = new List<Alert>();
                var inactiveUnacknowledged = new List<Alert>();
                if (alertGroup != null)
                {
                    activeUnacknowledged = alertGroup.Alerts.Where(AL => AL.Active == true && AL.Acknowledged == false).OrderBy(AL => AL.Name).ToList();
                    inactiveUnacknowledged = alertGroup.Alerts.Where(AL => AL.Active == false && AL.Acknowledged == false).OrderBy(AL => AL.Name).ToList();
                    activeAcknowledged = alertGroup.Alerts.Where(AL => AL.Active == true && AL.Acknowledged == true).OrderBy(AL => AL.Name).ToList();

                }

                try
                {
                    // Union also drops repeats by the alerts' equality; the three filters are
                    // disjoint, so each alert appears once.
                    var finalAlertsList = activeUnacknowledged.Union(inactiveUnacknowledged).Union(activeAcknowledged).ToList();
                    foreach (var alert in finalAlertsList)
                    {
                        SortedAlertGroup.Alerts.Add(alert);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Exception while merging the lists:  SortAlerts()", ex);
                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception: SortAlerts()", ex);
            }

            return (SortedAlertGroup);
        } 

        /// <summary>
        /// To create data item for all alert related items and its severity item to receive value updates
        /// </summary>
        /// <param name="alert"></param>
        public void GetORCreateDataItem(AlertDefinition alert)
        {
            GetOrCreateBindableDataItem(alert.AcknowledgeItemName);
            GetOrCreateBindableDataItem(alert.ActiveItemName);
            // The active and acknowledge items are always requested and the severity item only
            // when named, otherwise logged, matching OnSubscribe's fallback to severity 0.
            if (!string.IsNullOrEmpty(alert.SeverityItemName))
            {
                GetOrCreateBindableDataItem(alert.SeverityItemName);
            }
            else
            {
                Log.Error(String.Format("GetORCreateDataItem: Alert Severity Item for  {0} not available", alert.ActiveItemName));
            }
        }

        /// <summary>
        /// When an Item is Acknoledged
        /// </summary>
        /// <param name="itemName"></param>
        public void ItemAckknowledged(string itemName)
        {
            try
            {
                // Returns early when the item has no group entry, the group name is empty, or the
                // collection has no group by that name.
                if (!_ItemToGroupDic.ContainsKey(itemName)) return;
                string groupName = _ItemToGroupDic[itemName];
                if (String.IsNullOrEmpty(groupName)) return;
                if (!_AlertGroupCollection.Contains(groupName)) return;
            }
            catch (Exception ex)
            {
                Log.Error("ItemAckknowledged: Exception occured", ex);
            }
        }
    }
}
