/*
 * Displays one selected process variable on a circular gauge, with its label, formatted value,
 * unit and a scale taken from its limits. Initialize reads the margin and optimal-range settings
 * from the GaugeControlDefinition, starts a 0–100 scale and listens to the bindable data item
 * named by the definition. When that item selects a different PV, dataItem_PropertyChanged reads
 * the PV's value and definition synchronously, fills the text properties and resolves the unit. It
 * then either applies fixed limits or subscribes to the limit variables, whose events
 * _GaugeLimitSubscription_DeviceSubscriptionEvent turns into SetLimits calls. The paths share the
 * cached reading _CurrenValue, the last applied limit pair, and the current subscription with its
 * dispatcher, which Unloaded tears down and Loaded rebuilds.
 */
using System;

using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Threading;


 
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Interaction logic for PV Gauge Control
    /// </summary>
    public partial class PVGuageControl : DataControl
    {
        #region buisness properies


        #region logger declaration

        /// <summary>
        /// Class-scoped NLog logger; ValueChanged and SetLimits write caught exceptions here and
        /// carry on instead of rethrowing.
        /// </summary>
        protected Logger _Log=LogManager.GetCurrentClassLogger();

        #endregion

        #region PVLabelText
        /// <summary>
        /// PV label text property
        /// </summary>
        private string _PVLabelText = string.Empty;

        /// <summary>
        /// Property to get and set the PV label text
        /// </summary>
        public string PVLabelText
        {
            get { return _PVLabelText; }
            set
            {
                _PVLabelText = value;

                // Initialize makes this control its own DataContext, so this notification is what
                // refreshes bound text; there is no equality check, so every assignment notifies.
                OnPropertyChanged("PVLabelText");
            }
        }
        #endregion
        #region PVValue

        public bool IsActive
        {
            get
            {
               // The getter and setter go through IsActiveProperty, which is registered as
               // bool, so this property is a flag of its own.
               return (bool)GetValue (IsActiveProperty);
            }

            set
            {
            SetValue(IsActiveProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so IsActive reads false until something sets it.
        /// </summary>
        private static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive",
            typeof(bool),
            typeof(PVGuageControl));
        #endregion


        #region EnableStatus

        /// <summary>
        /// EnableStatus text property
        /// </summary>
        private bool _EnableStatus;

        /// <summary>
        /// Property to get and set the EnableStatus text
        /// </summary>
        public bool EnableStatus
        {
            get { return _EnableStatus; }
            set
            {
                _EnableStatus = value;

                OnPropertyChanged("EnableStatus");
            }
        }

        #endregion

        #region PVValue

        /// <summary>
        /// PV Gauge value property value
        /// </summary>
        private string _PVGaugeValue;
        /// <summary>
        /// Property to get and set the PV Gauge value
        /// </summary>
        public string PVGaugeValue
        {
            get { return _PVGaugeValue; }
            set
            {

                // Holds display text rather than the number: either the formatter's output or the
                // reading's own ToString, so NaN shows as "NaN".
                _PVGaugeValue = value;

                OnPropertyChanged("PVGaugeValue");
            }
        }

        #endregion

        #region  PVUnittext

        /// <summary>
        /// PV Unit text property value
        /// </summary>
        private string _PVUnitText;

        /// <summary>
        /// Property to get and set the PV Gauge Unit text
        /// </summary>
        public string PVUnitText
        {
            get { return _PVUnitText; }
            set
            {
                // Set by the unit handling in dataItem_PropertyChanged: a fixed unit's resource
                // label, an enum unit's display text, or empty when the PV has no unit.
                _PVUnitText = value;

                OnPropertyChanged("PVUnitText");
            }


        }
        #endregion

        #region Guage

        /// <summary>
        /// Mearure value dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double),
            typeof(PVGuageControl));

        /// <summary>
        /// Value indicator which indicates the measure value
        /// </summary>
        public double Value
        {
            // Nothing in this class writes Value; the needle is driven through Guage.CurrentValue
            // in ValueChanged and dataItem_PropertyChanged.
            get { return (double)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }
        }


        /// <summary>
        /// Mimimum value property value
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue",
           typeof(float),
           typeof(PVGuageControl), new UIPropertyMetadata());

        /// <summary>
        /// GuageControl's minimum value
        /// </summary>
        public float MinimumValue
        {
            // SetMinimumGaugeRange and SetLimits copy this into Guage.MinValue right after writing
            // it.
            get { return (float)GetValue(MinimumValueProperty); }
            set
            {
                SetValue(MinimumValueProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets the maximum value dependency property.
        /// </summary>
        /// <value>The maximum value.</value>
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue",
            typeof(float),
            typeof(PVGuageControl), new UIPropertyMetadata());

        /// <summary>
        /// Maximum gauge value that can be configured in this control.
        /// </summary>
        public float MaximumValue
        {
            // Paired with MinimumValue; the same two methods copy it into Guage.MaxValue.
            get { return (float)GetValue(MaximumValueProperty); }
            set
            {
                SetValue(MaximumValueProperty, value);
            }
        }

        /// <summary>
        /// Current PV name
        /// </summary>
        private string _CurrentPvName = string.Empty;

        /// <summary>
        /// Gets or sets the optimal range min value dependency property.
        /// </summary>
        /// <value>The optimal range min value.</value>
        public static readonly DependencyProperty OptimalRangeMinValueProperty = DependencyProperty.Register("OptimalRangeMinValue",
            typeof(float),
            typeof(PVGuageControl), new UIPropertyMetadata());



		/// <summary>
		/// Used to configure the optimal range minimum value
		/// </summary>
		public float OptimalRangeMinValue
        {
            // Filled by SetOptimalRanges from the definition's OptimalRangeLow text.
            get { return (float)GetValue(OptimalRangeMinValueProperty); }
            set
            {
                SetValue(OptimalRangeMinValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the optimal range max value dependency property.
        /// </summary>
        /// <value>The optimal range max value.</value>
        public static readonly DependencyProperty OptimalRangeMaxValueProperty = DependencyProperty.Register("OptimalRangeMaxValue",
            typeof(float),
            typeof(PVGuageControl), new UIPropertyMetadata());

        /// <summary>
        /// Used to configure the optimal range maximum value.
        /// </summary>
        public float OptimalRangeMaxValue
        {
            // Filled by SetOptimalRanges from OptimalRangeHigh, and only when that text is
            // non-empty.
            get { return (float)GetValue(OptimalRangeMaxValueProperty); }
            set
            {
                SetValue(OptimalRangeMaxValueProperty, value);
            }
        }

        #endregion
        #endregion

        #region Construtor
        public PVGuageControl()
        {
            this.InitializeComponent();

            // Unloaded tears down the limit subscription and sets _isControlUnloaded, and Loaded
            // rebuilds it only when that flag is set, so the first Loaded after construction does
            // nothing.
            this.Unloaded += GuageControl_Unloaded;
            this.Loaded += GuageControl_Loaded;
        }
        #endregion

        #region Methods
        #region DataControl

        /// <summary>
        /// Called when the value of DataItem property has been changed. 
        /// </summary>
        protected override void DataItemHasChanged()
        {
            // With no data item there is nothing to show. Otherwise the last PV reading cached in
            // _CurrenValue is pushed again, and that reading is 0 before any read has happened.
            if (DataItem == null)
            {
                return;
            }

            ValueChanged(_CurrenValue);
        }

        /// <summary>
        /// Called when value changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public void ValueChanged(object newValue)
        {

            // Stays 0 when newValue is null or its text is not a float, because TryParse writes 0
            // on failure; for example "12.5" gives 12.5 and "abc" gives 0.
            float setValue=0;

            try
            {

                if (newValue != null)
                {
                    float.TryParse(newValue.ToString(), out setValue);
                }

                // Guage may only be touched on its dispatcher thread, so a call from another
                // thread is marshalled with the synchronous Invoke and returns after the gauge has
                // been updated.
                if (Dispatcher.CheckAccess())
                {
                    Guage.CurrentValue = setValue;
                    Guage.UpdateLayout();
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Guage.CurrentValue = setValue;
                        Guage.UpdateLayout();
                    }));
                }
            }
            catch (Exception ex)
            {
                // Logged, not rethrown, so the adjustment below still runs after a failure.
                _Log.Error("Exception Captured on ValueChanged" + ex);
            }

            // Runs on the dispatcher whatever the calling thread. CurrentValue normally equals
            // setValue after the assignment above, so it is raised by 0.00001, e.g. 42 becomes
            // 42.00001; a zero reading becomes 0.00001 even if the assignment failed.
            Dispatcher.Invoke(new Action(() =>
            {
                if (setValue == Guage.CurrentValue || setValue == 0)
                    Guage.CurrentValue += 0.00001;

                Guage.UpdateLayout();
            }));
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Definition must be a GaugeControlDefinition, because this cast result is
            // dereferenced for Margin below and SetOptimalRanges casts it the same way.
            var _TempGaugeDefinition = Definition as GaugeControlDefinition;

			Guage.IsWaitingForCallback = false;

            // Overriding the base class construction DataItem must be perform here
            SetDataItem(Definition.DataItem);

            UpdateText();

            // Let the base class initializes the rest of the controls
            base.Initialize();

            

            InitializeConverter();

            if (!string.IsNullOrEmpty(_TempGaugeDefinition.Margin))
            {
                string[] margins = Definition.Margin.Split(',');

                Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }

            // Optimal range set only for GaugeControl.
            SetOptimalRanges();

            // Starts from the default 0–100 scale; real limits arrive later through
            // dataItem_PropertyChanged and the limit subscription.
            SetMinimumGaugeRange();
            // Makes this control's own properties the binding source for its content.
            DataContext = this;

                // The bindable item named after the definition decides which PV is shown; each of
                // its property changes runs dataItem_PropertyChanged.
                var dataItem = Controller.GetOrCreateBindableDataItem(Definition.Name);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += dataItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Sets the minimum maximum range for the gauge.
        /// </summary>
        private void SetMinimumGaugeRange()
        {
            // Fallback scale of 0 to 100. It is used at start, when the PV has no limit variables,
            // and when the device reports a lower limit not below the upper one.
            MinimumValue = 0;
            MaximumValue=100;

            Guage.MinValue = MinimumValue;
            Guage.MaxValue = MaximumValue;
            // NaN compares unequal to every float, so the next limit pair from the subscription
            // handler is treated as new and applied, even if it matches the pair shown before this
            // reset.
            _OldLowerLimit = float.NaN;
            _OldUpperLimit = float.NaN;

            // The range only reaches the dial through SetGuageScale, called here, as elsewhere in
            // this class, right after _CanApplyScale is raised.
            Guage._CanApplyScale = true;
            Guage.SetGuageScale();

        }

        /// <summary>
        /// Sets the limits (Min max values).
        /// </summary>
        /// <param name="lowerLimit">Lower limit.</param>
        /// <param name="upperLimit">Upper limit.</param>
        public void SetLimits(float lowerLimit, float upperLimit)
        {
            try
            {
                    // No ordering check happens here; the subscription handler rejects lower >=
                    // upper before calling, and the fixed-limit path passes its parsed values as
                    // they are.
                    MinimumValue = lowerLimit;
                    MaximumValue = upperLimit;
                    Guage.MinValue = MinimumValue;
                    Guage.MaxValue =MaximumValue; 
                    // Re-pushing the cached reading redraws the needle against the new range, with
                    // ValueChanged's 0.00001 adjustment applied to it.
                    if (DataItem != null)
                {
                    ValueChanged(_CurrenValue);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving whichever range properties were
                // already assigned.
                _Log.Error("Exception Captured at SetLimits()" + ex);
                return;
            }


        }


        /// <summary>
        /// Sets the optimal ranges.
        /// </summary>
        private void SetOptimalRanges()
        {
            // Optimal range needs to be set only for the GuageControl.
            if (!string.IsNullOrEmpty((Definition as GaugeControlDefinition).OptimalRangeLow))
            {
                // Set the optimal range colors
                Guage.OptimalRangeColor = Colors.Green;
                Guage.BelowOptimalRangeColor = Colors.Red;
                Guage.DialTextColor = Colors.White;

                // An unparsable OptimalRangeLow leaves 0 in OptimalRangeMinValue, since TryParse
                // writes 0 on failure.
                float outFloatValue;
                float.TryParse((Definition as GaugeControlDefinition).OptimalRangeLow, out outFloatValue);
                OptimalRangeMinValue = outFloatValue;



                // With a low bound but no high bound, the above-range band is black and
                // OptimalRangeMaxValue keeps whatever it held before.
                if (!string.IsNullOrEmpty((Definition as GaugeControlDefinition).OptimalRangeHigh))
                {
                    Guage.AboveOptimalRangeColor = Colors.Yellow;
                    float.TryParse((Definition as GaugeControlDefinition).OptimalRangeHigh, out outFloatValue);
                    OptimalRangeMaxValue = outFloatValue;
                }
                else
                    Guage.AboveOptimalRangeColor = Colors.Black;
            }
            else
            {
                // With no optimal range configured, every band and the dial text are black, so the
                // bands are not told apart by color.
                Guage.OptimalRangeColor = Colors.Black;
                Guage.BelowOptimalRangeColor = Colors.Black;
                Guage.AboveOptimalRangeColor = Colors.Black;
                Guage.DialTextColor = Colors.Black;
            }
        }

        /// <summary>
        /// Called when the property of data item has changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);
        private void dataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Off the UI thread, the else at the end re-enters this handler through PVGrid's
            // dispatcher with the same arguments and waits for it, so the body always runs on the
            // UI thread.
            if (PVGrid.Dispatcher.CheckAccess())
                
            {
                var enumDataItem = sender as EnumDataItem;
                
                // Only an EnumDataItem whose current value has text and a name different from the
                // last handled PV is processed. Repeated notifications for the same selection do
                // nothing until Unloaded clears _CurrentPvName.
                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null && enumDataItem.CurrentEnumDataValue.Text != null && _CurrentPvName != enumDataItem.CurrentEnumDataValue.Name)
                {
                    _CurrentPvName = enumDataItem.CurrentEnumDataValue.Name;

                    // The selection's Text is a resource key, resolved here to the label shown.
                    PVLabelText = Device.ResourceProvider.GetString(enumDataItem.CurrentEnumDataValue.Text);
                    var collection = new SOLRELIO.Data.ItemCollection();
                    collection.Add(new Item(enumDataItem.CurrentEnumDataValue.Name));
                    DiagnosticInfoCollection Whatshappened = null;

                    // A single synchronous high-priority read of the newly selected PV; the
                    // diagnostics returned in Whatshappened are not inspected.
                    var results = Controller.Device.ReadSync(new OperationContext() { Priority = SOLRELIOPriority.High }, collection, out Whatshappened);
                    if (results !=null && results.Count >0 && results[enumDataItem.CurrentEnumDataValue.Name].Value != null)
                    {


                        // _CurrenValue becomes 0 if the text does not parse; DataItemHasChanged
                        // and SetLimits reuse this cached reading.
                        double.TryParse(results[enumDataItem.CurrentEnumDataValue.Name].Value.ToString(), out _CurrenValue);






                        var defination = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);



                        // Without a variable definition nothing below runs, so the needle, limits
                        // and unit keep their previous state while the label already shows the new
                        // PV.
                        if (defination != null)
                        {
                            string format = string.Empty;

                            var valueFormatter = GetFormatter();
                            if (!string.IsNullOrEmpty(defination.FormatString))
                            {
                                format = defination.FormatString.ToString();
                            }

                            if (valueFormatter != null && !string.IsNullOrEmpty(format) && valueFormatter != null)
                            {
                                // NaN and Infinity skip the formatter and show their plain
                                // ToString text. The gauge is set to the raw reading directly,
                                // without ValueChanged's adjustment.
                                PVGaugeValue = double.IsNaN(_CurrenValue) || double.IsInfinity(_CurrenValue)?_CurrenValue.ToString() : valueFormatter.Format(_CurrenValue, format);
                            
                                Guage.CurrentValue = _CurrenValue;
                            }
                            else
                            {
                                PVGaugeValue = _CurrenValue.ToString();

                                Guage.CurrentValue = _CurrenValue;
                            }

                            // LowerLimit and UpperLimit normally name device variables that hold
                            // the limits; for the two PVs tested below they are parsed as numbers
                            // instead.
                            _LowerLimitItemName = defination.LowerLimit;
                            _UpperLimitItemName = defination.UpperLimit;
                            // A PV with neither limit variable falls back to the 0–100 scale.
                            if (string.IsNullOrEmpty(_LowerLimitItemName) && string.IsNullOrEmpty(_UpperLimitItemName))
                            {
                               
                                SetMinimumGaugeRange();

                            }
                            // The previous selection's subscription is removed from the device and
                            // this handler is detached from the old dispatcher before new ones
                            // replace both.
                            if (_GaugeLimitSubscription != null)
                            {
                                var oldSubscription = Controller.Device.GetSubscription(_GaugeLimitSubscription.Name);
                                if (oldSubscription != null)
                                    Controller.Device.RemoveSubscription(oldSubscription);
                                if (dispather != null)
                                    dispather.DeviceSubscriptionEvent -= _GaugeLimitSubscription_DeviceSubscriptionEvent;
                            }
                            // Each selection gets a fresh subscription with a unique GUID name,
                            // wrapped in a new UIDispatcher whose events this control handles.
                            _GaugeLimitSubscription = new DeviceDataIntervalSubscription(System.Guid.NewGuid().ToString(), Controller.Device);

                            dispather = new UIDispatcher(_GaugeLimitSubscription);

                            // For TubeFrequencyValue and APICTLValue the limit fields hold numeric
                            // literals, parsed with 0 on failure and applied once with
                            // IsFixedLimit set. The new subscription is not subscribed in this
                            // branch.
                            if (enumDataItem.CurrentEnumDataValue.Name.Equals("TubeFrequencyValue") || enumDataItem.CurrentEnumDataValue.Name.Equals("APICTLValue"))
                            {

                                Guage.IsFixedLimit = true;
                                float  _Upper, _Lower;
                                float.TryParse(_LowerLimitItemName, out _Lower);
                                float.TryParse(_UpperLimitItemName, out _Upper);
                                // Setting these limits beforehand
                                SetLimits(_Lower, _Upper);
                                // Resetting the remembered pair to NaN after SetLimits makes any
                                // later subscription event count as a change.
                                _OldLowerLimit = float.NaN;
                                _OldUpperLimit = float.NaN;
                                Guage._CanApplyScale = true;
                                Guage.SetGuageScale();
                            }
                            else
                            {
                                // Both limit variables are polled through the subscription and
                                // applied by _GaugeLimitSubscription_DeviceSubscriptionEvent;
                                // Loaded reuses the same interval 7 and priority 0 when it
                                // re-subscribes.
                                _GaugeLimitSubscription.AddItem(new Item(_LowerLimitItemName));
                                _GaugeLimitSubscription.AddItem(new Item(_UpperLimitItemName));

                                dispather.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;

                                _GaugeLimitSubscription.PublishingInterval = 7;
                                _GaugeLimitSubscription.Priority = 0;
                                Controller.Device.AddSubscription(_GaugeLimitSubscription);
                                _GaugeLimitSubscription.Subscribe();
                            }


                            if (!string.IsNullOrEmpty(defination.Unit))
                            {
                                //Check if unit variable is Variable or FixedUnitVariable
                                VariableDefinition UnitVariableDefinition = Device.GetVariableDefinition(defination.Unit);
                                // A FixedUnitVariable has a static label: show its resource string
                                // and stop here.
                                if (UnitVariableDefinition.TypeOf == "FixedUnitVariable")
                                {
                                    PVUnitText = Controller.ResourceProvider.GetString(UnitVariableDefinition.Label);
                                    return;
                                }
                                // Any other unit variable gets a temporary EnumLabel control from
                                // the control factory, whose controller turns the raw unit value
                                // into display text.
                                var unitLabel = new LabelDefinition();
                                unitLabel.Name = UnitVariableDefinition.Name;
                                unitLabel.Label = enumDataItem.CurrentEnumDataValue.Text + " " + Controller.ResourceProvider.GetString("Unit");
                                unitLabel.TypeOf = "EnumLabel";
                                unitLabel.Description = Controller.ResourceProvider.GetString(UnitVariableDefinition.Description);

                                IControl control = Device.ControlFactory.CreateControl(Controller, null, unitLabel);
                                // The unit item joins the collection that already holds the PV, so
                                // this second read fetches both.
                                collection.Add(new Item(defination.Unit));

                                var enumResults = Controller.Device.ReadSync(new OperationContext() { Priority = SOLRELIOPriority.High }, collection, out Whatshappened);

                                var UnitDataValue = enumResults[UnitVariableDefinition.Name].Value;

                                // _UnitVariable is set only when the unit value was read; Loaded
                                // adds it to the re-created subscription.
                                if (UnitDataValue != null)
                                 {
                                    _UnitVariable = UnitVariableDefinition.Name;
                                    (control as DataControl).Controller.SetValue(UnitVariableDefinition.Name, UnitDataValue);

                                    // The text is read from the label control's bindable item
                                    // after the raw value has been written to it.
                                    PVUnitText = (control as DataControl).Controller.BindableItemCollection[UnitVariableDefinition.Name].Text;
                                    return;
                                }

                            }
                            else
                            {
                                if (String.IsNullOrEmpty(defination.Unit))
                                {
                                    // A PV without a unit clears any unit text left over from the
                                    // previous PV.
                                    PVUnitText = string.Empty;
                                    return;

                                }
                            }


                        }

                    }
                }

            }
            else
                PVGrid.Dispatcher.Invoke(DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged),sender,e);

        }

        /// <summary>
        /// Handles the DeviceSubscriptionEvent event of the _GaugeLimitSubscription control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.SubscriptionEvent"/> instance containing the event data.</param>
        void _GaugeLimitSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Events without a response or result collection are ignored.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }
            // Both limits must arrive in the same event; an event carrying only one of them is
            // ignored.
            if (eventArgs.Response.ResultCollection.Contains(_LowerLimitItemName) && eventArgs.Response.ResultCollection.Contains(_UpperLimitItemName))
            {
                object lowerLimitValue = (eventArgs.Response.ResultCollection[_LowerLimitItemName] as SOLRELIO.Data.ItemValue).Value;

                object upperLimitValue = (eventArgs.Response.ResultCollection[_UpperLimitItemName] as SOLRELIO.Data.ItemValue).Value;
                if (lowerLimitValue != null && upperLimitValue != null)
                {
                    float upper, lower;
                    float.TryParse(lowerLimitValue.ToString(), out lower);
                    float.TryParse(upperLimitValue.ToString(), out upper);

                    // An inverted or empty range, such as lower 50 and upper 20, or both 10, drops
                    // back to 0–100. That also resets the remembered pair to NaN, so the next
                    // valid pair is applied even if it repeats an earlier one.
                    if (Convert.ToDouble(lowerLimitValue) >= Convert.ToDouble(upperLimitValue))
                    {
                        SetMinimumGaugeRange();
                        return;
                    }
                    if (lowerLimitValue != null && upperLimitValue != null)
                    {
                        float.TryParse(lowerLimitValue.ToString(), out lower);
                        float.TryParse(upperLimitValue.ToString(), out upper);
                        // Only a changed pair is applied: with 10 and 90 already shown, another
                        // 10/90 event does nothing, while 10/95 calls SetLimits and rescales.
                        if (_OldLowerLimit != (float)lower || _OldUpperLimit != (float)upper)
                        {
                            _OldLowerLimit = (float)lower;
                            _OldUpperLimit = (float)upper;
                            
                            SetLimits(lower, upper);
                           

                            Guage._CanApplyScale = true;
                            Guage.SetGuageScale();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets the DataItem, which declared in the designer file as 'Guage'
        /// 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs instance containing the event data.</param>
        private void Guage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the gauge's DataContext is a PVGuageControl, that control's DataItem is copied
            // into this one; other senders or contexts are ignored.
            var source = sender as DTM.CircularGaugeControl;
            if (source != null)
            {
                var guageControl = source.DataContext as PVGuageControl;

                if (guageControl != null)
                {
                    this.DataItem = guageControl.DataItem;
                }
            }

            
        }

        /// <summary>
        /// Handles the OnLoaded event of the GuageControl_Loaded control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="routedeventargs"/> instance containing the event data.</param>
        private void GuageControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing happens on the first load, where Initialize does the setup. After an unload,
            // the handlers and the existing subscription are re-attached; Unloaded sets the flag
            // only when _GaugeLimitSubscription exists, and dispather is created together with it.
            if (_isControlUnloaded)
            {
                SetOptimalRanges();
                DataItem.PropertyChanged += dataItem_PropertyChanged;
                // The limit items and the unit variable, which stays empty unless a non-fixed unit
                // was read, are added to the same subscription object that Unloaded removed from
                // the device.
                _GaugeLimitSubscription.AddItem(new Item(_LowerLimitItemName));
                _GaugeLimitSubscription.AddItem(new Item(_UpperLimitItemName));
                _GaugeLimitSubscription.AddItem(new Item(_UnitVariable));
                dispather.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;

                _GaugeLimitSubscription.PublishingInterval = 7;
                _GaugeLimitSubscription.Priority = 0;
                Controller.Device.AddSubscription(_GaugeLimitSubscription);
                _GaugeLimitSubscription.Subscribe();
                DataContext = this;
                // Cleared so that a later Loaded without an Unloaded in between does nothing.
                _isControlUnloaded = false;

            }
        }


        /// <summary>
        /// Handles the OnUnloaded event of the GuageControl_Unloaded control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="routedeventargs"/> instance containing the event data.</param>
        private void GuageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            
                // With no subscription or device there is nothing to tear down; _isControlUnloaded
                // then stays false, so the next Loaded also does nothing.
                if (_GaugeLimitSubscription == null || Controller == null || Controller.Device == null)
                    return;

            // Clearing the remembered PV name makes the first PropertyChanged after reloading
            // count as a new selection, which re-reads the value and rebuilds the limits and unit.
            _CurrentPvName = string.Empty;
                DataItem.PropertyChanged -= dataItem_PropertyChanged;


            // The device subscription is looked up by name and removed, while the local
            // subscription object is kept for Loaded to reuse.
            var subscription = Controller.Device.GetSubscription(_GaugeLimitSubscription.Name);
                if (subscription != null)
                {

                    Controller.Device.RemoveSubscription(subscription);

                }
                    _isControlUnloaded = true;
            

        }

            #endregion
            #endregion

            #region Fields

            /// <summary>
            /// Set by Unloaded and cleared by Loaded; tells Loaded whether there is anything to
            /// restore.
            /// </summary>
            private bool _isControlUnloaded = false;

            private string _SubscriptionName = string.Empty;
            /// <summary>
            /// Limit variable names from the PV's definition, or numeric literals for the
            /// fixed-limit PVs. The subscription handler looks results up under these names.
            /// </summary>
            private string _LowerLimitItemName = string.Empty;
            private string _UpperLimitItemName = string.Empty;
            /// <summary>
            /// Unit variable name, set only after a non-fixed unit value was read.
            /// </summary>
            private string _UnitVariable = string.Empty;
            private string _CurrentUnit = string.Empty;

            #region _GaugeLimitSubscription

            /// <summary>
            /// GaugeLimit subscription
            /// </summary>
            private DeviceDataIntervalSubscription _GaugeLimitSubscription;
            /// <summary>
            /// Last limit pair applied from the subscription. NaN means none yet, which forces the
            /// next pair to be applied.
            /// </summary>
            private float _OldLowerLimit;
            private float _OldUpperLimit;
            #endregion

            #endregion

        /// <summary>
        /// Last PV reading from dataItem_PropertyChanged; 0 until then, or when the text read does
        /// not parse.
        /// </summary>
        private double _CurrenValue;
        /// <summary>
        /// UIDispatcher around the current limit subscription, kept so the event handler can be
        /// detached when that subscription is replaced.
        /// </summary>
        private DTM.UIDispatcher dispather;
    }
}
