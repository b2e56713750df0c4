/*
 * Shows a process variable on a circular gauge with a label, a value and a unit. Initialize
 * applies the definition's margin and optimal-range colours, sets a 0–100 scale and starts
 * listening to the bindable item. When that item selects a new variable, dataItem_PropertyChanged
 * builds the label, reads the value once asynchronously and pushes it into the gauge through
 * ValueChanged. It also starts an interval subscription on the variable's lower and upper limit
 * items. The subscription callback rescales the gauge only when the limits change, and falls back
 * to 0–100 when they are equal or inverted. Unloaded takes the subscription off the device and
 * Loaded registers it again; Dispose releases it for good.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Interaction logic for PVGuageControl.xaml
    /// </summary>
    public partial class PVGuageControl : DataControl
    {
        #region Member Variables
        /// <summary>
        /// Polls the current variable's limit items and unit item. It is created per variable in
        /// dataItem_PropertyChanged and is null after a variable without limit items.
        /// </summary>
        private DeviceDataIntervalSubscription _GaugeLimitSubscription;
        /// <summary>
        /// The last limits applied to the gauge. They let the callback skip rescaling when every
        /// interval reports the same pair.
        /// </summary>
        private float _OldLowerLimit;
        private float _OldUpperLimit;
        /// <summary>
        /// Set only by GuageControl_Unloaded after it removed the subscription from the device.
        /// GuageControl_Loaded re-registers only when it is true.
        /// </summary>
        private bool _isControlUnloaded;
        /// <summary>
        /// The last value read for the variable. DataItemHasChanged and SetLimits replay it, so the
        /// needle is redrawn after a change of item or range.
        /// </summary>
        private double _CurrenValue;
        /// <summary>
        /// Raises DeviceSubscriptionEvent for the current subscription and is recreated with each
        /// new one.
        /// </summary>
        private UIDispatcher _Dispather;
        /// <summary>
        /// The GUID name of the current subscription.
        /// </summary>
        private string _SubscriptionName = string.Empty;
        /// <summary>
        /// Item names taken from the variable definition. They are null when the variable has no
        /// definition.
        /// </summary>
        private string _LowerLimitItemName = string.Empty;
        private string _UpperLimitItemName = string.Empty;
        private string _UnitVariable = string.Empty;
        /// <summary>
        /// The variable now shown. A repeat notification for this name is ignored, and Unloaded
        /// clears it so that a reload rebuilds everything.
        /// </summary>
        private string _CurrentPvName = string.Empty;
        private string _CurrentUnit = string.Empty;
        #endregion

        #region Dependency Property
        public static readonly DependencyProperty ValueProperty =
         DependencyProperty.Register("Value", typeof(double),
         typeof(PVGuageControl));

        /// <summary>
        /// Mirrored into Guage.MinValue, as MaximumValue is into Guage.MaxValue, by
        /// SetMinimumGaugeRange and SetLimits.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty =
         DependencyProperty.Register("MinimumValue", typeof(float),
         typeof(PVGuageControl), new UIPropertyMetadata());

        public static readonly DependencyProperty MaximumValueProperty =
         DependencyProperty.Register("MaximumValue", typeof(float),
         typeof(PVGuageControl), new UIPropertyMetadata());

        /// <summary>
        /// Filled from the definition's range strings by SetOptimalRanges.
        /// </summary>
        public static readonly DependencyProperty OptimalRangeMinValueProperty =
         DependencyProperty.Register("OptimalRangeMinValue", typeof(float),
         typeof(PVGuageControl), new UIPropertyMetadata());

        public static readonly DependencyProperty OptimalRangeMaxValueProperty =
         DependencyProperty.Register("OptimalRangeMaxValue", typeof(float),
         typeof(PVGuageControl), new UIPropertyMetadata());

        public static readonly DependencyProperty IsActiveProperty =
         DependencyProperty.Register("IsActive", typeof(bool),
         typeof(PVGuageControl), new UIPropertyMetadata(false));
        #endregion

        #region Properties

        public bool IsActive
        {
            get { return (bool)GetValue(PVGuageControl.IsActiveProperty); }
            set { SetValue(PVGuageControl.IsActiveProperty, value); }
        }

        private bool _EnableStatus;
        public bool EnableStatus
        {
            get { return _EnableStatus; }
            set
            {
                _EnableStatus = value;
                // Raising the notification refreshes XAML bindings, which resolve against this
                // control once DataContext is set to itself.
                OnPropertyChanged("EnableStatus");
            }
        }
        private string _PVLabelText = string.Empty;
        public string PVLabelText
        {
            get { return _PVLabelText; }
            set
            {
                // Holds the optional totalizer or inventory prefix followed by the localized text
                // of the selected value.
                _PVLabelText = value;
                OnPropertyChanged("PVLabelText");
            }
        }

        private string _PVGaugeValue;
        public string PVGaugeValue
        {
            get { return _PVGaugeValue; }
            set
            {
                // Holds the text form of the last value read.
                _PVGaugeValue = value;
                OnPropertyChanged("PVGaugeValue");
            }
        }

        private string _PVUnitText;
        public string PVUnitText
        {
            get { return _PVUnitText; }
            set
            {
                _PVUnitText = value;
                OnPropertyChanged("PVUnitText");
            }
        }

        public double Value
        {
            get { return (double)GetValue(PVGuageControl.ValueProperty); }
            set { SetValue(PVGuageControl.ValueProperty, value); }
        }

        public float MinimumValue
        {
            get { return (float)GetValue(PVGuageControl.MinimumValueProperty); }
            set { SetValue(PVGuageControl.MinimumValueProperty, value); }
        }

        public float MaximumValue
        {
            get { return (float)GetValue(PVGuageControl.MaximumValueProperty); }
            set { SetValue(PVGuageControl.MaximumValueProperty, value); }
        }

        public float OptimalRangeMinValue
        {
            get { return (float)GetValue(PVGuageControl.OptimalRangeMinValueProperty); }
            set { SetValue(PVGuageControl.OptimalRangeMinValueProperty, value); }
        }

        public float OptimalRangeMaxValue
        {
            get { return (float)GetValue(PVGuageControl.OptimalRangeMaxValueProperty); }
            set { SetValue(PVGuageControl.OptimalRangeMaxValueProperty, value); }
        }
        #endregion

        #region Constructor

        public PVGuageControl()
        {
            InitializeComponent();
            this.Unloaded += new RoutedEventHandler(GuageControl_Unloaded);
            this.Loaded += new RoutedEventHandler(GuageControl_Loaded);
        }

        #endregion

        #region Events

        #region Overriden Events

        protected override void DataItemHasChanged()
        {
            // With no item there is nothing to redraw; otherwise the last read value is pushed
            // again into the gauge.
            if (DataItem == null)
                return;
            ValueChanged(this._CurrenValue);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Updates the gauge with a new value
        /// </summary>
        /// <param name="newValue">New value to show on the gauge</param>
        public void ValueChanged(object newValue)
        {
            // val stays 0 when the input is null or does not parse; "abc" gives 0, "12.5" gives
            // 12.5.
            float val = 0.0f;
            try
            {
                if (newValue != null)
                    float.TryParse(newValue.ToString(), out val);
                // Sets the gauge directly on the UI thread, otherwise through a synchronous
                // Invoke.
                if (this.Dispatcher.CheckAccess())
                {
                    this.Guage.CurrentValue = val;
                    this.Guage.UpdateLayout();
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Guage.CurrentValue = val;
                        this.Guage.UpdateLayout();
                    }));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the nudge below still runs.
                _Log.Exception("Exception Captured on ValueChanged", ex);
            }
            // Runs after the assignment above. When the gauge then reports the same value as val,
            // or val is 0, CurrentValue is raised by 0.00001, so 42 becomes 42.00001 and 0 becomes
            // 0.00001.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (val == Guage.CurrentValue || val == 0)
                    Guage.CurrentValue += .00001;
                this.Guage.UpdateLayout();
            }));
        }

        public override void Initialize()
        {
            // The same definition cast to GaugeControlDefinition supplies the margin and the
            // optimal-range strings.
            var sourceDefinition = this.Definition as GaugeControlDefinition;
            this.Guage.IsWaitingForCallback = false;
            // The data item is set and the text updated before base.Initialize, and the converter
            // is initialized after it.
            this.SetDataItem(this.Definition.DataItem);
            this.UpdateText();
            base.Initialize();
            this.InitializeConverter();

            //Parsing Margin and assigning to control
            if (!string.IsNullOrEmpty(sourceDefinition.Margin))
            {
                // Expects four comma-separated numbers in left, top, right, bottom order, parsed
                // with the current culture; "5,0,5,10" gives Thickness(5,0,5,10).
                string[] controlmargin = this.Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(controlmargin[0]),
                    Convert.ToDouble(controlmargin[1]),
                    Convert.ToDouble(controlmargin[2]),
                    Convert.ToDouble(controlmargin[3]));
            }

            // Colours and the 0–100 scale are in place before any limits arrive from the device.
            SetOptimalRanges();
            SetMinimumGaugeRange();
            this.DataContext = this;

            // Changes of the selected variable on this bindable item reach
            // dataItem_PropertyChanged.
            var dataItem = this.Controller.GetOrCreateBindableDataItem(this.Definition.Name);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += dataItem_PropertyChanged;
            }
        }

        private void SetMinimumGaugeRange()
        {
            // The fixed 0–100 scale applies at start, for variables without limit items, and when
            // the reported limits are equal or inverted.
            this.MinimumValue = 0f;
            this.MaximumValue = 100f;
            this.Guage.MinValue = this.MinimumValue;
            this.Guage.MaxValue = this.MaximumValue;
            // The flag is set before SetGuageScale so that the gauge rebuilds its scale from the
            // new bounds.
            this.Guage._CanApplyScale = true;
            this.Guage.SetGuageScale();
        }

        public void SetLimits(float lowerLimit, float upperLimit)
        {
            try
            {
                // Only stores the bounds and replays the value. The subscription callback calls
                // SetGuageScale right afterwards.
                this.MinimumValue = lowerLimit;
                this.MaximumValue = upperLimit;
                this.Guage.MinValue = this.MinimumValue;
                this.Guage.MaxValue = this.MaximumValue;
                if (DataItem != null)
                    ValueChanged(this._CurrenValue);
            }
            catch (Exception ex)
            {
            }
        }

        private void SetOptimalRanges()
        {
            var sourceDefinition = this.Definition as GaugeControlDefinition;
            // With a low bound, the optimal band is green, the area below it red and the dial text
            // white. A high bound adds yellow above the band; without one the area above stays
            // black. OptimalRangeHigh is read only when a low bound exists.
            if (!string.IsNullOrEmpty(sourceDefinition.OptimalRangeLow))
            {
                this.Guage.OptimalRangeColor = Colors.Green;
                this.Guage.BelowOptimalRangeColor = Colors.Red;
                this.Guage.DialTextColor = Colors.White;
                float rangeValue;
                // TryParse sets 0 on bad text: "12.5" gives 12.5, while "x" gives 0.
                float.TryParse(sourceDefinition.OptimalRangeLow, out rangeValue);
                this.OptimalRangeMinValue = rangeValue;
                if (!string.IsNullOrEmpty(sourceDefinition.OptimalRangeHigh))
                {
                    this.Guage.AboveOptimalRangeColor = Colors.Yellow;
                    float.TryParse(sourceDefinition.OptimalRangeHigh, out rangeValue);
                    this.OptimalRangeMaxValue = rangeValue;
                }
                else
                {
                    this.Guage.AboveOptimalRangeColor = Colors.Black;
                }
            }
            else
            {
                // With no low bound, all range colours and the dial text are black, and the stored
                // range values are left as they were.
                this.Guage.OptimalRangeColor = Colors.Black;
                this.Guage.BelowOptimalRangeColor = Colors.Black;
                this.Guage.AboveOptimalRangeColor = Colors.Black;
                this.Guage.DialTextColor = Colors.Black;
            }
        }
        #endregion



        #region Subscription Callback
        /// <summary>
        /// Event to fetch the values for Properties of PV Gauge Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void _GaugeLimitSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Ignores empty responses.
            if ((eventArgs == null) || (eventArgs.Response == null) || (eventArgs.Response.ResultCollection == null))
                return;
            var results = eventArgs.Response.ResultCollection;
            // Both limits must be present. The unit item also arrives in these results but is not
            // read here.
            if (results.Contains(_LowerLimitItemName) && results.Contains(_UpperLimitItemName))
            {
                object lowerValue = results[_LowerLimitItemName].Value;
                object upperValue = results[_UpperLimitItemName].Value;
                if ((lowerValue != null) && (upperValue != null))
                {
                    float lowerLimit, upperLimit;
                    // Unparseable text leaves a limit at 0.
                    float.TryParse(lowerValue.ToString(), out lowerLimit);
                    float.TryParse(upperValue.ToString(), out upperLimit);
                    // The raw values are compared as doubles. Equal or inverted limits, for
                    // example 100/100 or 150/0, fall back to the 0–100 scale, which is then
                    // stored as the old limits.
                    if (Convert.ToDouble(lowerValue) >= Convert.ToDouble(upperValue))
                    {
                        SetMinimumGaugeRange();
                        _OldLowerLimit = this.MinimumValue;
                        _OldUpperLimit = this.MaximumValue;
                        return;
                    }
                    // Rescales only on a real change. For example, -50/200 reported every interval
                    // is applied once, and 0/250 later triggers one more rescale.
                    if (_OldLowerLimit != lowerLimit || _OldUpperLimit != upperLimit)
                    {
                        _OldLowerLimit = lowerLimit;
                        _OldUpperLimit = upperLimit;
                        SetLimits(lowerLimit, upperLimit);
                        // Called after SetLimits so that the scale is built from the new minimum
                        // and maximum.
                        this.Guage._CanApplyScale = true;
                        this.Guage.SetGuageScale();
                    }
                }
            }
        }
        #endregion
        #endregion

        private void Guage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Copies the DataItem of the PVGuageControl set as the gauge's data context. Other
            // data contexts are ignored.
            CircularGaugeControl control = sender as CircularGaugeControl;
            if (control != null)
            {
                PVGuageControl ctrl = control.DataContext as PVGuageControl;
                if (ctrl != null)
                {
                    this.DataItem = ctrl.DataItem;
                }
            }
        }

        /// <summary>
        /// Attaches again the property change handler that Unloaded removes, on every load (detached
        /// first, so a second Loaded does not attach it twice). Re-registers the limit and unit items
        /// with a publishing interval of 10 and priority 0, only after a previous Unloaded. The
        /// subscription object from before is reused.
        /// </summary>
        private void GuageControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataItem != null)
            {
                (this.DataItem as DataItem).PropertyChanged -= dataItem_PropertyChanged;
                (this.DataItem as DataItem).PropertyChanged += dataItem_PropertyChanged;
            }
            if (_isControlUnloaded)
            {
                SetOptimalRanges();
                _GaugeLimitSubscription.AddItem(new Item(_LowerLimitItemName));
                _GaugeLimitSubscription.AddItem(new Item(_UpperLimitItemName));
                _GaugeLimitSubscription.AddItem(new Item(_UnitVariable));
                _Dispather.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;
                _GaugeLimitSubscription.PublishingInterval = 10;
                _GaugeLimitSubscription.Priority = 0;
                this.Controller.Device.AddSubscription(_GaugeLimitSubscription);
                _GaugeLimitSubscription.Subscribe();
                // Restores self-binding after the reload.
                this.DataContext = this;
                _isControlUnloaded = false;
            }
        }

        private void GuageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the name lets the first notification after a reload rebuild the label, the
            // value and the subscription.
            _CurrentPvName = string.Empty;
            if (this.DataItem != null)
            {
                (this.DataItem as DataItem).PropertyChanged -= dataItem_PropertyChanged;
            }
            // A variable without limit items has no subscription, so the method returns before
            // setting the flag and the next Loaded does not re-register.
            if ((_GaugeLimitSubscription == null) ||
                (this.Controller == null) || (this.Controller.Device == null))
                return;
            // The subscription is looked up by name and removed from the device; the object is
            // kept for GuageControl_Loaded.
            var subscription = this.Controller.Device.GetSubscription(_GaugeLimitSubscription.Name);
            if (subscription != null)
                this.Controller.Device.RemoveSubscription(subscription);
            _isControlUnloaded = true;
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Load, unload and data-context handlers are unhooked before the subscription is
                // released, so none of them reaches it afterwards.
                this.Unloaded -= new RoutedEventHandler(GuageControl_Unloaded);
                this.Loaded -= new RoutedEventHandler(GuageControl_Loaded);
                this.DataContextChanged -= new DependencyPropertyChangedEventHandler(Guage_DataContextChanged);
                if (this.DataItem != null)
                {
                    (this.DataItem as DataItem).PropertyChanged -= dataItem_PropertyChanged;
                }
                if ((this.Controller != null) &&
                   (this.Controller.Device != null) &&
                   _GaugeLimitSubscription != null)
                {
                    // Removed from the device, disposed and nulled.
                    this.Controller.Device.RemoveSubscription(_GaugeLimitSubscription);
                    _GaugeLimitSubscription.Dispose();
                    _GaugeLimitSubscription = null;
                }
            }
            base.Dispose(disposable);
        }

        /// <summary>
        /// Follows the process variable the bound item selects. Changes may arrive off the UI thread; the handler
        /// re-enters itself on the grid's dispatcher. Only a change of the selected name does work: the label (with
        /// its totalizer or inventory prefix) and unit are shown, the value is read once and replayed into the gauge,
        /// and a new subscription polls the variable's lower and upper limit items and its unit item (the limits
        /// then arrive through _GaugeLimitSubscription_DeviceSubscriptionEvent). A variable without limit items
        /// keeps the 0-100 scale.
        /// </summary>
        private void dataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!PVGrid.Dispatcher.CheckAccess())
            {
                PVGrid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged), sender, new object[] { e });
                return;
            }

            var enumDataItem = sender as EnumDataItem;
            // Also requires a controller and device. Without them the name is not recorded and a
            // later notification tries again.
            if (enumDataItem == null || enumDataItem.CurrentEnumDataValue == null || enumDataItem.CurrentEnumDataValue.Text == null
                || _CurrentPvName == enumDataItem.CurrentEnumDataValue.Name || Controller == null || Controller.Device == null)
            {
                return;
            }

            _CurrentPvName = enumDataItem.CurrentEnumDataValue.Name;
            // The prefix comes from GetPrefixLabel: "ConfigTotalizer2" prepends the
            // res_configtotalizer2 string, and other names add nothing.
            PVLabelText = GetPrefixLabel(_CurrentPvName) + Device.ResourceProvider.GetString(enumDataItem.CurrentEnumDataValue.Text);

            var valueItems = new SOLRELIO.Data.ItemCollection();
            valueItems.Add(new Item(_CurrentPvName));
            // A local copy means the reply is matched against the name requested, even if
            // _CurrenValue's variable changes before the read completes.
            string pvName = _CurrentPvName;
            // The read is asynchronous with high priority. ValueChanged marshals the update to the
            // gauge's dispatcher whichever thread the callback runs on.
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.High }, valueItems, delegate (ReadResponse readResponse)
            {
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains(pvName)
                    || readResponse.ResultCollection[pvName].Value == null)
                {
                    return;
                }
                // double.TryParse sets 0 on bad text, so "12.5" gives 12.5 and unparseable text
                // shows 0.
                double.TryParse(readResponse.ResultCollection[pvName].Value.ToString(), out _CurrenValue);
                PVGaugeValue = _CurrenValue.ToString();
                ValueChanged(_CurrenValue);
            });

            // The old subscription is detached, removed and disposed before the new variable's
            // definition is read. A variable without limits therefore keeps no subscription at
            // all.
            if (_GaugeLimitSubscription != null)
            {
                _Dispather.DeviceSubscriptionEvent -= _GaugeLimitSubscription_DeviceSubscriptionEvent;
                Controller.Device.RemoveSubscription(_GaugeLimitSubscription);
                _GaugeLimitSubscription.Dispose();
                _GaugeLimitSubscription = null;
            }

            var definition = Device.GetVariableDefinition(_CurrentPvName);
            _LowerLimitItemName = (definition != null) ? definition.LowerLimit : null;
            _UpperLimitItemName = (definition != null) ? definition.UpperLimit : null;
            _UnitVariable = (definition != null) ? definition.Unit : null;

            // The unit text is taken from the bindable unit item's current Text. It is empty when
            // no unit item or text exists.
            var unitItem = string.IsNullOrEmpty(_UnitVariable) ? null : Controller.GetOrCreateBindableDataItem(_UnitVariable);
            _CurrentUnit = (unitItem != null && unitItem.Text != null) ? unitItem.Text : string.Empty;
            PVUnitText = _CurrentUnit;

            // A variable with only one of the two limit items, for example only a lower one, shows
            // 0–100 and gets no subscription.
            if (string.IsNullOrEmpty(_LowerLimitItemName) || string.IsNullOrEmpty(_UpperLimitItemName))
            {
                SetMinimumGaugeRange();
                return;
            }

            _SubscriptionName = Guid.NewGuid().ToString();
            _GaugeLimitSubscription = new DeviceDataIntervalSubscription(_SubscriptionName, Controller.Device);
            // The new dispatcher replaces the old one, from which the handler was already detached
            // above.
            _Dispather = new UIDispatcher(_GaugeLimitSubscription);
            _GaugeLimitSubscription.AddItem(new Item(_LowerLimitItemName));
            _GaugeLimitSubscription.AddItem(new Item(_UpperLimitItemName));
            // The unit item is added only when the definition names one.
            if (!string.IsNullOrEmpty(_UnitVariable))
            {
                _GaugeLimitSubscription.AddItem(new Item(_UnitVariable));
            }
            _Dispather.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;
            // Interval and priority are set before AddSubscription and Subscribe, with the same
            // values GuageControl_Loaded reapplies.
            _GaugeLimitSubscription.PublishingInterval = 10;
            _GaugeLimitSubscription.Priority = 0;
            Controller.Device.AddSubscription(_GaugeLimitSubscription);
            _GaugeLimitSubscription.Subscribe();
        }

        private string GetPrefixLabel(string itemName)
        {
            string prefixLabel = string.Empty;
            // Returns an empty prefix when the device, the resource provider or the name is
            // missing.
            if (this.Device == null || this.Device.ResourceProvider == null
                    || string.IsNullOrEmpty(itemName))
                return prefixLabel;

            // Fourteen names carry a prefix, seven ConfigTotalizer and seven ConfigInventry. Each
            // maps to its own resource key, and any other name keeps the empty prefix.
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;
                case "ConfigTotalizer2":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;
                case "ConfigTotalizer3":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;
                case "ConfigTotalizer4":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;
                case "ConfigTotalizer5":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;
                case "ConfigTotalizer6":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;
                case "ConfigTotalizer7":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;
                case "ConfigInventry1":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case "ConfigInventry2":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case "ConfigInventry3":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case "ConfigInventry4":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case "ConfigInventry5":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case "ConfigInventry6":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case "ConfigInventry7":
                    prefixLabel = this.Device.ResourceProvider.GetString("res_configinventory7");
                    break;
                default:
                    break;
            }
            return prefixLabel;
        }

        /// <summary>
        /// Matches the handler's signature so that Dispatcher.Invoke can re-enter it on the grid's
        /// thread.
        /// </summary>
        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);

    }
}
