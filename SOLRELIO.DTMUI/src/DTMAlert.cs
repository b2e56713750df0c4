/*
 * Wraps one alert definition as a bindable item that raises PropertyChanged when its displayed
 * values change. The constructor that takes a device builds the optional detail widget and the
 * link list, and decides CanInclude from the device's feature set. Text, Description and
 * Resolution look up the definition's resource keys through that device's ResourceProvider.
 * Equality, ordering and hashing all go by the alert name, which is also the key used by
 * DTMAlertCollection. Dispose releases the links and the widget, then drops the definition.
 */
using System;
using System.Text;
using System.ComponentModel;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.DTM;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;

namespace SOLRELIO
{
    public class DTMAlert : IComparable<DTMAlert>, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// A default logger is built for every instance; only the device-aware constructor replaces
        /// it with the caller's logger.
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log = new SOLRELIO.Util.Logger(NLog.LogManager.GetCurrentClassLogger());

        /// <summary>
        /// Backing delegate for the PropertyChanged event accessors; OnPropertyChanged invokes it.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Set only by the device-aware constructor when a non-null device is passed; otherwise it
        /// stays null.
        /// </summary>
        private SOLRELIO.Network.IDevice _Device;

        private bool _Acknowledged;

        private bool _Active;

        private bool _isDynamic;

        private string _Name = String.Empty;

        private AlertLinkCollection _AlertLinks;

        /// <summary>
        /// Starts as Collapsed until a caller sets Visible.
        /// </summary>
        private System.Windows.Visibility _Visible = System.Windows.Visibility.Collapsed;

        private IWidget _AlertContent;

        private string _ImageSource = String.Empty;

        private string _AdditionalInfoWidget = String.Empty;

        /// <summary>
        /// The device may be null; in that case no widget is built, links are built without a
        /// device, CanInclude stays false and _Device stays null. This constructor does not copy
        /// AdditionalInfoWidget into the property; the name goes only onto the created widget.
        /// </summary>
        public DTMAlert(DTMAlertDefinition alertDefinition, SOLRELIO.Network.IDevice device, SOLRELIO.Util.ILogger logger)
        {
            this._Log = logger;
            this.Definition = alertDefinition;
            this._Name = alertDefinition.Name;
            this._ImageSource = alertDefinition.ImageSource;

            // A widget is built only when the definition names one and there is a device to
            // resolve it against.
            if (!String.IsNullOrEmpty(alertDefinition.AdditionalInfoWidget) && device != null)
            {
                var widgetDefinition = device.DeviceConfiguration.GetWidgetDefinition(alertDefinition.AdditionalInfoWidget);

                // An unknown widget name leaves AlertContent null.
                if (widgetDefinition != null)
                {
                    var content = device.ControlFactory.CreateWidget(null, device, null, widgetDefinition);
                    content.WidgetName = alertDefinition.AdditionalInfoWidget;
                    content.EnableCloseWidget = false;

                    // Assigned through the property, so OnPropertyChanged runs; any handler that
                    // is already attached would be notified.
                    this.AlertContent = content;
                }
            }

            // With no child definitions AlertLinks stays null, and callers must allow for that.
            if (alertDefinition.Children.Count > 0)
            {
                this._AlertLinks = new AlertLinkCollection(alertDefinition, device);
            }

            if (device != null)
            {
                // An empty IncludeIf always includes; otherwise the device decides, e.g. an
                // IncludeIf of "X" gives true only if IsFeatureSetMatch("X") returns true.
                this.CanInclude = String.IsNullOrEmpty(alertDefinition.IncludeIf) ||
                                  device.IsFeatureSetMatch(alertDefinition.IncludeIf);

                this._Device = device;
            }
        }

        /// <summary>
        /// Definition-only constructor: it keeps the default logger, copies the
        /// AdditionalInfoWidget name without building a widget, and leaves CanInclude false,
        /// _Device null and AlertContent null.
        /// </summary>
        public DTMAlert(DTMAlertDefinition alertDefinition)
        {
            this.Definition = alertDefinition;
            this._Name = alertDefinition.Name;
            this._ImageSource = alertDefinition.ImageSource;
            this._AdditionalInfoWidget = alertDefinition.AdditionalInfoWidget;

            if (alertDefinition.Children.Count > 0)
            {
                this._AlertLinks = new AlertLinkCollection(alertDefinition);
            }
        }

        /// <summary>
        /// IsDynamic, Acknowledged and Active change silently, without raising PropertyChanged.
        /// </summary>
        public bool IsDynamic
        {
            get
            {
                return this._isDynamic;
            }
            set
            {
                this._isDynamic = value;
            }
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public string ImageSource
        {
            get
            {
                return this._ImageSource;
            }
            set
            {
                this._ImageSource = value;
                this.OnPropertyChanged("ImageSource");
            }
        }

        public AlertLinkCollection AlertLinks
        {
            get
            {
                return this._AlertLinks;
            }
            set
            {
                this._AlertLinks = value;
                this.OnPropertyChanged("AlertLinks");
            }
        }

        public string AdditionalInfoWidget
        {
            get
            {
                return this._AdditionalInfoWidget;
            }
            set
            {
                this._AdditionalInfoWidget = value;
                this.OnPropertyChanged("AdditionalInfoWidget");
            }
        }

        public IWidget AlertContent
        {
            get
            {
                return this._AlertContent;
            }
            set
            {
                this._AlertContent = value;
                this.OnPropertyChanged("AlertContent");
            }
        }

        /// <summary>
        /// Set to null by Dispose.
        /// </summary>
        public DTMAlertDefinition Definition { get; set; }

        /// <summary>
        /// Read by DTMAlertGroupCollection.AddDTMAlertToGroup to decide whether the alert is added
        /// to or removed from a group.
        /// </summary>
        public bool CanInclude { get; set; }

        public System.Windows.Visibility Visible
        {
            get
            {
                return this._Visible;
            }
            set
            {
                this._Visible = value;
                this.OnPropertyChanged("Visible");
            }
        }

        public bool Acknowledged
        {
            get
            {
                return this._Acknowledged;
            }
            set
            {
                this._Acknowledged = value;
            }
        }

        public bool Active
        {
            get
            {
                return this._Active;
            }
            set
            {
                this._Active = value;
            }
        }

        /// <summary>
        /// Prefixes the alert code when there is one; for example, code "E12" and a label that
        /// resolves to "Low pressure" give "E12: Low pressure". The lookup reads _Device, so this
        /// needs an alert built with a device; Description and Resolution have the same
        /// requirement.
        /// </summary>
        public string Text
        {
            get
            {
                if (!String.IsNullOrEmpty(this.Definition.AlertCode))
                {
                    return this.Definition.AlertCode + ": " + this._Device.ResourceProvider.GetString(this.Definition.Label);
                }
                else
                {
                    return this._Device.ResourceProvider.GetString(this.Definition.Label);
                }
            }
        }

        public string Description
        {
            get
            {
                return this._Device.ResourceProvider.GetString(this.Definition.Description);
            }
        }

        public string Resolution
        {
            get
            {
                return this._Device.ResourceProvider.GetString(this.Definition.Resolution);
            }
        }

        /// <summary>
        /// Two alerts are equal when their names match, whatever their definitions or states are.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            DTMAlert p = obj as DTMAlert;

            if ((object)p == null)
                return false;

            if (this._Name == p.Name)
                return true;

            return false;
        }

        /// <summary>
        /// Orders by name with string.CompareTo, which uses the current culture; other must not be
        /// null.
        /// </summary>
        public int CompareTo(DTMAlert other)
        {
            return this._Name.CompareTo(other.Name);
        }

        /// <summary>
        /// Hashes the name, so equal alerts always have equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return this._Name.GetHashCode();
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters: a DTMWidget's controller is removed from the device before the widget
        /// itself is disposed. Each field is nulled after release, so a second call skips the work
        /// already done.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this._AlertLinks != null)
                {
                    this._AlertLinks.Dispose();
                    this._AlertLinks = null;
                }

                if (this._AlertContent != null)
                {
                    var widget = this._AlertContent as DTMWidget;
                    if (widget != null)
                    {
                        // Reaching this needs _Device, which only the device-aware constructor
                        // sets, the same constructor that creates widgets.
                        this._Device.RemoveWidget(widget.Controller);
                    }
                    this._AlertContent.Dispose();
                    this._AlertContent = null;
                }

                if (this.Definition != null)
                {
                    this.Definition = null;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        /// <summary>
        /// Handlers receive the property name as given, so it must match the property's exact name
        /// for bindings to refresh.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (this._PropertyChanged != null)
            {
                this._PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
