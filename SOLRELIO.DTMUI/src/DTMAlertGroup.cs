/*
 * Groups named alerts and recomputes their visibility from a set of item value results.
 * UpdateAlerts goes through Alerts in order and looks up each alert by name in the results. It
 * parses the value as a boolean to show or hide the alert. It can also hide a dynamic alert whose
 * severity value differs from Value. It starts or stops the alert's content widget when visibility
 * flips. The group's own Visible then follows whether any alert ended up visible. The display
 * properties raise change notifications for binding, but IsDynamic and Value do not. Disposal
 * disposes the alert collection and sets it to null.
 */
using SOLRELIO.Core;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Windows;

namespace SOLRELIO
{
    public class DTMAlertGroup : SOLRELIOBase
    {
        private string _GroupName = string.Empty;
        private string _DisplayText = string.Empty;
        private string _ImageSource = string.Empty;
        private bool _AcknowledgedAll;
        /// <summary>
        /// Both visibilities start collapsed, so a new group stays hidden until an update or an
        /// assignment changes it.
        /// </summary>
        private System.Windows.Visibility _GroupVisible = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _Visible = System.Windows.Visibility.Collapsed;

        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                _GroupName = value;
                OnPropertyChanged("GroupName");
            }
        }
        public string DisplayText
        {
            get { return _DisplayText; }
            set
            {
                _DisplayText = value;
                OnPropertyChanged("DisplayText");
            }
        }
        public string ImageSource
        {
            get { return _ImageSource; }
            set
            {
                _ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }
        private DTMAlertCollection _Alerts;

        public DTMAlertCollection Alerts
        {
            get { return _Alerts; }
            set
            {
                _Alerts = value;
                OnPropertyChanged("Alerts");
            }
        }
        public bool AcknowledgedAll
        {
            get { return _AcknowledgedAll; }
            set
            {
                _AcknowledgedAll = value;
                OnPropertyChanged("AcknowledgedAll");
            }
        }

        private bool _EnableAcknowledgedAll;
        private bool _isDynamic = false;

        /// <summary>
        /// When set, dynamic alerts stay visible only if their severity item's value, as text,
        /// equals this value.
        /// </summary>
        public string Value;

        public bool IsDynamic
        {
            get { return _isDynamic; }
            set { _isDynamic = value; }
        }
        public System.Windows.Visibility GroupVisible
        {
            get { return _GroupVisible; }
            set
            {
                _GroupVisible = value;
                OnPropertyChanged("GroupVisible");
            }
        }

        public System.Windows.Visibility Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                OnPropertyChanged("Visible");
            }
        }
        public bool EnableAcknowledgedAll
        {
            get { return _EnableAcknowledgedAll; }
            set
            {
                _EnableAcknowledgedAll = value;
                OnPropertyChanged("EnableAcknowledgedAll");
            }
        }

        /// <summary>
        /// Alerts and resultCollection must both be non-null, because the loop and the Contains
        /// calls dereference them. After Dispose, Alerts is null, so this method must not run on a
        /// disposed group.
        /// </summary>
        public void UpdateAlerts(SOLRELIO.Data.ItemValueResultCollection resultCollection)
        {
            // Alerts missing from the results, or with a null value, are collapsed, so one update
            // decides visibility from that result set alone.
            foreach (DTMAlert alert in Alerts)
            {
                if (alert != null)
                {
                    // The old state is captured before any assignment, so the content block
                    // further down can compare it with the new state.
                    Visibility prevVisibility = alert.Visible;
                    if (resultCollection.Contains(alert.Name))
                    {
                        var resultItem = resultCollection[alert.Name];

                        if (resultItem != null && resultItem.Value != null)
                        {
                            bool isVisible;
                            // A failed parse leaves isVisible false, so any text other than "true"
                            // or "false" in either case hides the alert.
                            bool.TryParse(resultItem.Value.ToString(), out isVisible);

                            alert.Visible = isVisible ? Visibility.Visible : Visibility.Collapsed;
                            // The severity filter applies only when all of these hold: the alert
                            // is dynamic, Value is non-empty, the alert has a definition with a
                            // non-empty Severity name, and that name is in the results. Otherwise
                            // the boolean result stands. For example, with Value "2" and a
                            // severity item valued 3, Convert.ToString gives "3", which differs
                            // from "2", so the alert is collapsed. This filter can only hide an
                            // alert, never show one.
                            if (alert.IsDynamic == true && !string.IsNullOrEmpty(this.Value) && alert.Definition != null && !string.IsNullOrEmpty(alert.Definition.Severity) && resultCollection.Contains(alert.Definition.Severity))
                            {
                                // A null severity value does not match and hides the alert.
                                if (Convert.ToString(resultCollection[alert.Definition.Severity].Value) != this.Value)
                                {
                                    alert.Visible = Visibility.Collapsed;
                                }
                            }
                        }
                        else
                        {
                            alert.Visible = Visibility.Collapsed;
                        }

                    }
                    else
                    {
                        alert.Visible = Visibility.Collapsed;
                    }
                    if (alert.AlertContent != null)
                    {
                        // A visible alert whose previous state was Hidden, rather than Collapsed,
                        // is not activated here. Likewise, only a Visible-to-not-visible change
                        // deactivates its content.
                        if (alert.Visible == Visibility.Visible)
                        {
                            // Child widgets are activated or deactivated only when visibility
                            // actually changes, so repeated updates with the same value do not
                            // restart them.
                            if (prevVisibility == Visibility.Collapsed)
                            {
                                alert.AlertContent.ActivateWidget();
                            }
                        }
                        else
                        {
                            if (prevVisibility == Visibility.Visible)
                            {
                                alert.AlertContent.DeactivateWidget();
                            }

                        }
                    }
                }
            }
            // The group is shown only while at least one of its alerts is visible.
            if ((from A in _Alerts where A.Visible == Visibility.Visible select A).FirstOrDefault() != null)
            {
                // Visible is assigned on every update, so the change notification fires even when
                // the value is unchanged. GroupVisible is not touched by this method.
                Visible = Visibility.Visible;
            }
            else
            {
                Visible = Visibility.Collapsed;
            }
        }
        public DTMAlertGroup(ILogger logger)
            : base(logger)
        {
            // A new group starts with an empty alert collection, so its first update finds no
            // visible alert and collapses the group.
            Alerts = new DTMAlertCollection() { };
        }
        protected override void Dispose(bool disposable)
        {
            // Alerts is disposed only on managed disposal. It is nulled afterwards, so a repeated
            // Dispose(true) skips it.
            if (disposable)
            {
                if (this.Alerts != null)
                {
                    this.Alerts.Dispose();
                    this.Alerts = null;
                }
            }
            base.Dispose(disposable);
        }
    }
}
