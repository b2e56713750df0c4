/*
 * Samples one device value into a fixed ring-like buffer of 10001 points and plots it as a
 * scrolling, zoomable ChartDirector line chart hosted in a Windows Forms viewer. A one-second
 * timer appends samples, catching up when ticks run late, and shifts the buffer once it is full.
 * Every viewport change, whether from the timer, the toolbar buttons or the mouse, rebuilds the
 * chart from the visible slice in DrawChart. The y range comes from fixed configured limits or
 * from a device subscription that updates them. Data is cleared when the device disconnects, the
 * data context changes or the system clock changes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using ChartDirector;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using Label = System.Windows.Forms.Label;
using System.Windows.Forms;
using System.Windows.Media;
using Cursors = System.Windows.Forms.Cursors;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Windows.Threading;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Interaction logic for DtmChartControl.xaml
    /// </summary>
    public partial class ChartControl
    {
        #region Local Declarations

        /// <summary>
        /// Fixed buffer length, so x indices run from 0 to 10000 and viewport fractions are divided
        /// by 10000.
        /// </summary>
        private const int _SampleSize = 10001;
        /// <summary>
        /// Sample times, parallel to _DataSeriesA; index i in one array belongs with index i in the
        /// other.
        /// </summary>
        private DateTime[] _TimeStamps = new DateTime[_SampleSize];
        private double[] _DataSeriesA = new double[_SampleSize];
        /// <summary>
        /// Slices of the two buffers for the current viewport, rebuilt by DrawChart and reused by
        /// OnMouseUp.
        /// </summary>
        private DateTime[] _ViewPortTimeStamps;
        private double[] _ViewPortDataSeriesA;
        /// <summary>
        /// Count of filled slots, not yet capped at the buffer length; once it reaches _SampleSize
        /// new samples are shifted in instead.
        /// </summary>
        private int _CurrentIndex;
        /// <summary>
        /// Time stamp of the next sample to record; advanced by the timer interval for every
        /// sample, so gaps between ticks are filled one slot per second.
        /// </summary>
        private DateTime _NextDataTime = DateTime.MinValue;
        private Timer _DataTimer;
        private DateTime _StartTime;
        private DateTime _EndTime = DateTime.MinValue;
        /// <summary>
        /// Limits last applied to the y axis, kept so the Home button can restore them.
        /// </summary>
        private double _YAxisLowerLimit;
        private double _YAxisUpperLimit;
        /// <summary>
        /// Device item names for the limits, used as keys into subscription results.
        /// </summary>
        private string _LowerLimitItemName;
        private string _UpperLimitItemName = string.Empty;
        private DeviceDataIntervalSubscription _ChartAxisLimitSubscription;
        private XYChart _XYChart;
        /// <summary>
        /// Set once SetChartLimit has configured fixed or device limits.
        /// </summary>
        private bool _LimitInitialized;
        /// <summary>
        /// Eleven x-axis labels, start time plus ten steps.
        /// </summary>
        private string[] _LabelList = new string[11];
        /// <summary>
        /// Y values that separate the colored fill zones from the transparent ones; they follow the
        /// configured limits or the current axis bounds.
        /// </summary>
        private double _BottomFillAreaLimit;
        private double _TopFillAreaLimit;
        /// <summary>
        /// Most recent sample value; SetYAxisLimit also reads it to size the padding around the y
        /// range.
        /// </summary>
        private double _DataA;
        /// <summary>
        /// True until the first subscription event that carries both limit values has been applied.
        /// </summary>
        private bool _Status = true;
        /// <summary>
        /// Tracks whether the timer is running for the current data context; OnLoaded sets it and
        /// OnDataContextChanged clears it.
        /// </summary>
        private bool _IsInitialized;
        private AreaLayer _BottomFill;
        private AreaLayer _TopFill;
        private LineLayer _Layer;
        /// <summary>
        /// Last limit pair passed to SetYAxisLimit from the subscription, used to skip redundant
        /// resets.
        /// </summary>
        private double _OldValueLowervalue;
        private double _OldValueUpperLimt;

        #endregion

        #region C'TOR

        public ChartControl()
        {
            InitializeComponent();
            Chart.setLicenseCode("YOUR-CHARTDIRECTOR-LICENSE-CODE");
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Sets up the chart only when both a data item and a chart definition exist; otherwise it
        /// returns after the base setup with no timer started.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (DataItem == null) return;
            var definition = Definition as ChartControlDefinition;
            if (definition == null) return;
            SetDataItem(Definition.DataItem);
            SetUnitDataItem(DataItem.Definition.Unit);
            LoadToolbarIcons();

            Title.Text = Controller.ResourceProvider.GetString(definition.Label);
            Title.Font = new Font("Arial Bold", 10, System.Drawing.FontStyle.Bold);
            // Starts the sampling timer and builds the initial chart.
            InitChartViewer(chartViewer);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the four toolbar images from the device package and attaches localized tooltips.
        /// </summary>
        private void LoadToolbarIcons()
        {
            handBtn.BackgroundImage = Image.FromStream(GetImageStream("Hand.png"));
            zoomInBtn.BackgroundImage = Image.FromStream(GetImageStream("ZoomIn.png"));
            zoomOutBtn.BackgroundImage = Image.FromStream(GetImageStream("ZoomOut.png"));
            homeBtn.BackgroundImage = Image.FromStream(GetImageStream("Home.jpg"));

            var toolTip = new ToolTip { ShowAlways = true };
            toolTip.SetToolTip(handBtn, Controller.ResourceProvider.GetString("res_HandPan"));
            toolTip.SetToolTip(zoomInBtn, Controller.ResourceProvider.GetString("res_ZoomIn"));
            toolTip.SetToolTip(zoomOutBtn, Controller.ResourceProvider.GetString("res_ZoomOut"));
            toolTip.SetToolTip(homeBtn, Controller.ResourceProvider.GetString("res_Home"));
        }

        /// <summary>
        /// Returns the named file stream from the device package, or null after logging when no
        /// device or package is present.
        /// </summary>
        private Stream GetImageStream(string ImageResource)
        {
            if (Device == null || Device.Package == null)
            {
                _Log.Error("ChartControl :: GetImageStream : Device is Null");
                return null;
            }

            return Device.Package.GetFileStream(ImageResource);
        }

        /// <summary>
        /// Starts sampling and configures the viewer's full and visible x range; the chart built
        /// here is a placeholder that DrawChart replaces on the first viewport update.
        /// </summary>
        private void InitChartViewer(WinChartViewer viewer)
        {
            // The timer runs before the definition check below, so sampling continues even if that
            // check returns early.
            _DataTimer = new Timer();
            _DataTimer.Interval = 1000;
            _DataTimer.Tick += DataTimer_Tick;
            _DataTimer.Start();
            var chartControlDefinition = Definition as ChartControlDefinition;
            if (chartControlDefinition == null) return;

            // Limits must be set before the chart is shown because SetYAxisLimit fixes the
            // viewer's y full range and visible window.
            if (!_LimitInitialized)
            {
                //check running time chart axis limit from device registry or User Defined or Fixed
                SetChartLimit(chartControlDefinition.ChartLimit);
            }

            //create chart
            _XYChart = new XYChart(700, 310, 0XF4F4F4, 0, 1);

            _XYChart.setPlotArea(70, 35, _XYChart.getWidth() - 80, _XYChart.getHeight() - 90, 0xffffff, -1, -1,
              0xcccccc, unchecked((int)0xff000000));
            _XYChart.setClipping(3);

            var l = _XYChart.addLegend(55, 5, false, "Arial Bold", 8);
            l.setBackground(unchecked((int)0xff000000));
            l.setRoundedCorners();

            var layer = _XYChart.addLineLayer2();

            if (layer == null)
            {
                _Log.Error("ChartControl :: InitChartViewer : layer is Null");
                return;
            }

            layer.setLineWidth(2);

            // Sampling begins from now; DataTimer_Tick records one sample per interval up to the
            // current time.
            _NextDataTime = DateTime.Now;

            // The x axis of the viewport is the buffer index, not time.
            viewer.setFullRange("x", 0, _SampleSize - 1);

            // One sample per second, so the visible width in samples equals the seconds to show.
            // For example, 10 minutes gives 600 seconds and a width of 600 / 10000 = 0.06 of the
            // full range.
            var duration = chartControlDefinition.MinutesToShow * 60;
            viewer.ViewPortWidth = duration / (double)(_SampleSize - 1);
            viewer.ViewPortLeft = 0;

            // Zooming in stops at a view of about 40 samples.
            viewer.ZoomInWidthLimit = 40.0 / _TimeStamps.Length;
            handBtn.Checked = true;
            viewer.Chart = _XYChart;
            WindowsFormHost1.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rebuilds the whole chart from the part of the buffers the viewport covers, then hands it
        /// to the viewer.
        /// </summary>
        private void DrawChart(WinChartViewer viewer)
        {
            var chartControlDefinition = Definition as ChartControlDefinition;
            if (chartControlDefinition == null) return;

            // Rounding down here and up for the end keeps partly visible samples at both edges.
            int viewPortStartIndex = (int)Math.Floor(viewer.getValueAtViewPort("x", viewer.ViewPortLeft));
            // This value is a sample count and not an index. For example, x
            // values 100.3 to 700.2 give a start of 100 and a count of 602.
            int viewPortSampleCount = (int)Math.Ceiling(viewer.getValueAtViewPort("x", viewer.ViewPortLeft + viewer.ViewPortWidth)) - viewPortStartIndex + 1;
            _ViewPortTimeStamps = (DateTime[])Chart.arraySlice(_TimeStamps, viewPortStartIndex, viewPortSampleCount);
            _ViewPortDataSeriesA = (double[])Chart.arraySlice(_DataSeriesA, viewPortStartIndex, viewPortSampleCount);

            // A new chart is built each time; layers are not reused between draws.
            _XYChart = null;
            _XYChart = new XYChart(740, 310, 0xF4F4F4, 0, 1);

            _XYChart.setPlotArea(75, 35, _XYChart.getWidth() - 80, _XYChart.getHeight() - 90, 0xffffff, -1, -1,
              0xcccccc, unchecked((int)0xff000000));
            _XYChart.setClipping(3);
            // Stays -1 when no back color is set; a value that is not valid hex leaves 0 because
            // int.TryParse writes 0 on failure.
            var color = -1;
            if (!string.IsNullOrEmpty(chartControlDefinition.BackColor))
            {
                int.TryParse(chartControlDefinition.BackColor, NumberStyles.HexNumber, null, out color);
            }

            //Draw fill area depend upon data and Set area  limit which is link to axis limit
            _BottomFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_BottomFillAreaLimit, color, unchecked((int)0xff000000)));
            _BottomFill.setXData(_ViewPortTimeStamps);
            _BottomFill.setBorderColor(unchecked((int)0xff000000));
            _TopFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_TopFillAreaLimit, unchecked((int)0xff000000), color));
            _TopFill.setXData(_ViewPortTimeStamps);
            _TopFill.setBorderColor(unchecked((int)0xff000000));
            _XYChart.yAxis().setRounding(false, false);

            //Add Legend
            var l = _XYChart.addLegend(55, 5, false, "Arial Bold", 8);
            l.setBackground(unchecked((int)0xff000000));
            l.setRoundedCorners();

            _Layer = _XYChart.addLineLayer2();
            _Layer.setLineWidth(2);

            _Layer.setXData(_ViewPortTimeStamps);
            _Layer.addDataSet(_ViewPortDataSeriesA, color, UnitText);

            // Set the axes label font
            _XYChart.yAxis().setTitle(UnitText, "Arial Bold", 10);
            _XYChart.xAxis().setTitle(Controller.ResourceProvider.GetString("res_TimeSec"), "Arial Bold", 10);

            _XYChart.xAxis().setTickDensity(45);

            // The end time is computed from the slot count at one interval each, rather than read
            // from the last slot, so empty slots past _CurrentIndex still give a full-width scale.
            // For example, 601 slots at 1000 ms give an end 600 s after the start.
            _StartTime = _ViewPortTimeStamps[0];
            _EndTime = _ViewPortTimeStamps[0].AddMilliseconds(_DataTimer.Interval * Math.Max(1, _ViewPortTimeStamps.Length - 1));

            // First try one label per minute: start, start + 60 s, and so on up to start + 600 s.
            for (int i = 0; i < 11; i++)
            {
                if (i == 0)
                {
                    _LabelList[i] = _StartTime.AddSeconds(i).ToString("HH:mm:ss");
                }
                else
                {
                    _LabelList[i] = _StartTime.AddSeconds(i * 60).ToString("HH:mm:ss");
                }
            }
            // If the minute labels do not end at the real end time, the span is split into ten
            // equal steps instead. For example, 301 slots give a 300 s span, so the labels are 30
            // s apart.
            if (_EndTime.ToString("HH:mm:ss") != _LabelList[_LabelList.Length - 1])
            {
                TimeSpan duration = _EndTime.Subtract(_StartTime);
                int durationSeconds = 0;
                // The span is a whole number of seconds when the interval is 1000 ms, so the parse
                // gives that number; a fractional span would not parse and would leave 0.
                int.TryParse(duration.TotalSeconds.ToString(), out durationSeconds);
                durationSeconds = durationSeconds / 10;
                for (int i = 0; i < 11; i++)
                {
                    if (i == 0)
                    {
                        _LabelList[i] = _StartTime.AddSeconds(i).ToString("HH:mm:ss");
                    }
                    else
                    {
                        _LabelList[i] = _StartTime.AddSeconds(i * durationSeconds).ToString("HH:mm:ss");
                    }
                }
            }
            // The date scale is set only once at least one sample exists, since empty slots carry
            // no real time.
            if (_CurrentIndex > 0)
            {
                _XYChart.xAxis().setDateScale2(_StartTime, _EndTime, _LabelList);
                _XYChart.xAxis().setLabelFormat("{value|hh:nn:ss}");
                _XYChart.xAxis().setLabelStyle("Arial", 8, 0x000000, 20);
            }
            // Makes the y axis follow the viewer's vertical zoom and scroll inside the full range
            // set by SetYAxisLimit.
            viewer.syncLinearAxisWithViewPort("y", _XYChart.yAxis());
            _XYChart.yAxis().setRounding(false, false);
            viewer.Chart = _XYChart;
        }

        /// <summary>
        /// Sets the y limits from the definition ("Fixed") or subscribes to device limit items
        /// ("Device"); any other value, or a device variable without a definition, leaves the
        /// limits unset.
        /// </summary>
        private void SetChartLimit(string chartLimit)
        {
            if (string.IsNullOrEmpty(chartLimit)) return;
            switch (chartLimit)
            {
                case "Fixed":
                    {
                        float lowerLimit;
                        float upperLimit;

                        // Limits that do not parse become 0.
                        float.TryParse((Definition as ChartControlDefinition).LowerLimit, out lowerLimit);
                        float.TryParse((Definition as ChartControlDefinition).UpperLimit, out upperLimit);
                        _YAxisLowerLimit = lowerLimit;
                        _BottomFillAreaLimit = lowerLimit;
                        _YAxisUpperLimit = upperLimit;
                        _TopFillAreaLimit = upperLimit;

                        SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);
                        _LimitInitialized = true;
                    }
                    break;
                // Reads the names of the limit items from the variable definition and subscribes
                // to them; the values arrive later in
                // ChartAxisLimitSubscription_DeviceSubscriptionEvent.
                case "Device":
                    var item = Controller.Device.GetVariableDefinition(DataItem.Name);
                    if (item != null)
                    {
                        _LowerLimitItemName = item.LowerLimit;
                        _UpperLimitItemName = item.UpperLimit;
                        _ChartAxisLimitSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
                        _ChartAxisLimitSubscription.AddItem(new Item(_LowerLimitItemName));
                        _ChartAxisLimitSubscription.AddItem(new Item(_UpperLimitItemName));
                        _ChartAxisLimitSubscription.PublishingInterval = 4;
                        _ChartAxisLimitSubscription.Priority = 1;
                        Controller.Device.AddSubscription(_ChartAxisLimitSubscription);
                        // Events are routed through UIDispatcher before they reach the handler,
                        // which changes viewer state.
                        var subscriptionMarshaller = new UIDispatcher(_ChartAxisLimitSubscription);
                        subscriptionMarshaller.DeviceSubscriptionEvent += ChartAxisLimitSubscription_DeviceSubscriptionEvent;
                        _ChartAxisLimitSubscription.Subscribe();
                        _LimitInitialized = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Widens the viewer's y full range well beyond the limits, so the user can scroll and zoom
        /// past them, then sets the visible window to exactly lower to upper and redraws.
        /// </summary>
        private void SetYAxisLimit(double lowerLimit, double upperLimit)
        {
            // A NaN or infinite last sample would make the range invalid, so it is treated as 0.
            if (double.IsNaN(_DataA) || double.IsInfinity(_DataA))
            {
                _DataA = 0;
            }
            //set chart axis limit here
            if ((_DataA < 0 && lowerLimit < 0) || (_DataA < 0 && upperLimit > 0))
            {
                chartViewer.setFullRange("y", lowerLimit + (_DataA - 500), upperLimit - (_DataA - 500));
            }
            else
            {
                chartViewer.setFullRange("y", lowerLimit - (_DataA + 500), upperLimit + (_DataA + 500));
            }
            // The viewport's y coordinate is measured from the top, so the value position is
            // flipped with 1 -. With the range -530 to 630, limit 100 gives a top of about 0.457
            // and limit 0 gives a height of about 0.086, which is 100 / 1160.
            chartViewer.ViewPortTop = 1 - chartViewer.getViewPortAtValue("y", upperLimit);
            chartViewer.ViewPortHeight = (1 - chartViewer.getViewPortAtValue("y", lowerLimit)) - chartViewer.ViewPortTop;
            // Raises ViewPortChanged, which redraws through OnViewPortChanged.
            chartViewer.updateViewPort(true, false);
        }

        /// <summary>
        /// Drops the oldest element and appends the new value at the end; each call moves every
        /// element, so it costs the full buffer length.
        /// </summary>
        private void ShiftData(double[] data, double newValue)
        {
            for (int i = 1; i < data.Length; ++i)
            {
                data[i - 1] = data[i];
            }
            data[data.Length - 1] = newValue;
        }

        private void ShiftData(DateTime[] data, DateTime newValue)
        {
            for (int i = 1; i < data.Length; ++i)
            {
                data[i - 1] = data[i];
            }
            data[data.Length - 1] = newValue;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Removes the limit subscription from the device, detaches handlers, and disposes the
        /// viewer, timer and host before base cleanup.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Controller != null)
                {
                    if (_ChartAxisLimitSubscription != null)
                    {
                        // The subscription is looked up by name, so nothing is removed if the
                        // device no longer holds it.
                        var subscription = Controller.Device.GetSubscription(_ChartAxisLimitSubscription.Name);
                        if (subscription != null)
                        {
                            Controller.Device.RemoveSubscription(subscription);
                        }
                    }
                }
                if (chartViewer != null)
                {
                    chartViewer.MouseUp -= OnMouseUp;
                    chartViewer.MouseMove -= chartViewer_MouseMove;
                    chartViewer.ViewPortChanged -= OnViewPortChanged;
                    chartViewer.Chart = null;
                    chartViewer.Dispose();
                }
                if (_XYChart != null)
                {
                    _XYChart = null;
                }
                if (handBtn != null)
                {
                    handBtn.CheckedChanged -= OnHandBtnCheckedChanged;
                }
                if (zoomInBtn != null)
                {
                    zoomInBtn.CheckedChanged -= OnZoomInBtnCheckedChanged;
                }
                if (zoomOutBtn != null)
                {
                    zoomOutBtn.CheckedChanged -= OnZoomOutBtnCheckedChanged;
                }
                if (homeBtn != null)
                {
                    homeBtn.CheckedChanged -= OnHomeBtnCheckedChanged;
                }
                if (_DataTimer != null)
                {
                    _DataTimer.Tick -= DataTimer_Tick;
                    _DataTimer.Stop();
                    _DataTimer.Dispose();
                    _DataTimer = null;
                }
                if (WindowsFormHost1 != null)
                {
                    WindowsFormHost1.Dispose();
                    WindowsFormHost1 = null;
                }
            }
            base.Dispose(disposable);
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Keeps the view from scrolling past the newest sample, refreshes the fill limits from the
        /// current y axis, and redraws when the viewer asks for it.
        /// </summary>
        private void OnViewPortChanged(object sender, WinViewPortEventArgs e)
        {
            //don't go more then starting point
            if (chartViewer.ViewPortLeft + chartViewer.ViewPortWidth > _CurrentIndex / (double)(_SampleSize - 1))
            {
                chartViewer.ViewPortLeft = Math.Max(0, (_CurrentIndex / (double)(_SampleSize - 1)) - chartViewer.ViewPortWidth);
            }

            if (_XYChart != null && _XYChart.yAxis() != null)
            {
                // The bounds come from the chart drawn last, so the fills follow what the user
                // sees on the y axis.
                _BottomFillAreaLimit = _XYChart.yAxis().getMinValue();
                _TopFillAreaLimit = _XYChart.yAxis().getMaxValue();
                if (e.NeedUpdateChart)
                {
                    DrawChart(chartViewer);
                }
            }
        }

        /// <summary>
        /// Records one sample for each elapsed interval up to now, then redraws; while disconnected
        /// it clears the buffers and restarts timing.
        /// </summary>
        private void DataTimer_Tick(object sender, EventArgs e)
        {
            if (DataItem == null || DataItem.DeviceValue == null) return;
            if (Device.DeviceCommunicationStatus != DeviceCommunicationStatus.Disconnected)
            {
                if (Definition is ChartControlDefinition)
                {
                    // Catches up when ticks are delayed; for example, a 3 s gap adds three
                    // samples, each stamped one interval apart, all with the current device value.
                    while (_NextDataTime < DateTime.Now)
                    {
                        if (_CurrentIndex < _SampleSize)
                        {
                            var isValueConvertable = false;
                            // Boolean items are plotted as 1 or 0.
                            if (DataItem.Definition.DataType == "Bool")
                            {
                                _DataA = DataItem.DeviceValue.ToString() == "True" ? 1 : 0;
                            }
                            else
                            {
                                isValueConvertable = double.TryParse(DataItem.DeviceValue.ToString(), out _DataA);
                            }
                            // A non-boolean value that does not parse leaves the slot as it was,
                            // yet the index below still advances.
                            if (isValueConvertable || DataItem.Definition.DataType == "Bool")
                            {
                                _DataSeriesA[_CurrentIndex] = _DataA;
                                _TimeStamps[_CurrentIndex] = _NextDataTime;
                            }
                            //If viewing the latest data? if so need tp shift after first time
                            if (_CurrentIndex - 1 == Math.Ceiling(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft + chartViewer.ViewPortWidth)))
                            {
                                chartViewer.ViewPortLeft = (_CurrentIndex / (double)(_SampleSize - 1)) - chartViewer.ViewPortWidth;
                            }
                            //increment to next data point
                            _CurrentIndex++;
                        }
                        else
                        {
                            //shift array data and increase date by one
                            double newValue;
                            // The buffer is full. If a value does not parse, _DataA keeps the
                            // previous sample, so that value is repeated.
                            if (DataItem.Definition.DataType == "Bool")
                            {
                                _DataA = DataItem.DeviceValue.ToString() == "True" ? 1 : 0;
                            }
                            else if (double.TryParse(DataItem.DeviceValue.ToString(), out newValue))
                            {
                                _DataA = newValue;
                            }
                            ShiftData(_DataSeriesA, _DataA);
                            ShiftData(_TimeStamps, _NextDataTime);
                        }
                        //increment next data time by 1 Sec
                        _NextDataTime = _NextDataTime.AddMilliseconds(_DataTimer.Interval);
                    }

                    //View data
                    chartViewer.updateViewPort(true, false);
                }
            }
            else
            {
                // Only the filled part needs clearing; slots past _CurrentIndex are already empty.
                Array.Clear(_DataSeriesA, 0, _CurrentIndex);
                Array.Clear(_TimeStamps, 0, _CurrentIndex);
                _CurrentIndex = 0;
                _NextDataTime = DateTime.Now;
                _Log.Debug("ChartControl :: Device communication is aborted or Disconnected : Cleared all the data from arrayList and currentIndex set to 0");
            }
        }

        /// <summary>
        /// Hand mode: dragging scrolls the view, and scrolling and zooming act in both axes.
        /// </summary>
        private void OnHandBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.ScrollOnDrag;
                chartViewer.ScrollCursor = Cursors.Hand;
                chartViewer.ZoomDirection = WinChartDirection.HorizontalVertical;
                chartViewer.ScrollDirection = WinChartDirection.HorizontalVertical;
            }
        }

        private void OnZoomInBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.ZoomIn;
            }
        }

        private void OnZoomOutBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.ZoomOut;
            }
        }

        /// <summary>
        /// Resets the view to the configured time width at the right end of the buffer and restores
        /// the stored y limits.
        /// </summary>
        private void OnHomeBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.Default;
                var chartDefinition = Definition as ChartControlDefinition;
                var duration = chartDefinition.MinutesToShow * 60;
                chartViewer.ViewPortWidth = duration / (double)(_SampleSize - 1);
                // Places the view at the end of the full range; OnViewPortChanged then pulls it
                // back so the right edge sits on the newest sample when the buffer is not full.
                chartViewer.ViewPortLeft = 1 - chartViewer.ViewPortWidth;
                var viewPortStartIndex = (int)Math.Floor(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft));
                var viewPortSampleCount = (int)Math.Ceiling(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft + chartViewer.ViewPortWidth)) - viewPortStartIndex + 1;
                var viewPortTimeStamps = (DateTime[])Chart.arraySlice(_TimeStamps, viewPortStartIndex, viewPortSampleCount);
                var dataPortDataSeriesA = (double[])Chart.arraySlice(_DataSeriesA, viewPortStartIndex, viewPortSampleCount);
                _StartTime = viewPortTimeStamps[0];
                // Same end-time rule as in DrawChart, applied to the chart that is currently
                // shown.
                _EndTime = viewPortTimeStamps[0].AddMilliseconds(_DataTimer.Interval * Math.Max(1, viewPortTimeStamps.Length - 1));
                _XYChart.xAxis().setDateScale2(_StartTime, _EndTime, _LabelList);

                SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);
                chartViewer.updateViewPort(true, false);
            }
        }

        /// <summary>
        /// Applies device limits to the y axis. An invalid pair falls back to 0 to 100, and the
        /// axis is reset only when the pair differs from the last one applied.
        /// </summary>
        private void ChartAxisLimitSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null) return;
            if (eventArgs.Response.ResultCollection.Contains(_LowerLimitItemName) && eventArgs.Response.ResultCollection.Contains(_UpperLimitItemName))
            {
                object lowerValue = eventArgs.Response.ResultCollection[_LowerLimitItemName].Value;
                object upperValue = eventArgs.Response.ResultCollection[_UpperLimitItemName].Value;

                // The first event that carries both values applies them at once and stores them,
                // so the change check below does not apply them again.
                if (_Status)
                {
                    if (eventArgs.Response.ResultCollection[_UpperLimitItemName].Value != null && eventArgs.Response.ResultCollection[_LowerLimitItemName].Value != null)
                    {
                        double.TryParse(eventArgs.Response.ResultCollection[_LowerLimitItemName].Value.ToString(), out _OldValueLowervalue);
                        double.TryParse(eventArgs.Response.ResultCollection[_UpperLimitItemName].Value.ToString(), out _OldValueUpperLimt);
                        SetYAxisLimit(_OldValueLowervalue, _OldValueUpperLimt);
                        _Status = false;
                    }
                }
                // Float values feed the stored limits, while the double values decide whether the
                // pair is valid.
                if (lowerValue != null && upperValue != null)
                {
                    float upperLimit;
                    float lowerLimit;
                    float.TryParse(lowerValue.ToString(), out lowerLimit);
                    float.TryParse(upperValue.ToString(), out upperLimit);
                    _Log.Info("DTMChartControl :: Subscription Event : Lower Limit value :" + lowerLimit);
                    _Log.Info("DTMChartControl :: Subscription Event : Upper Limit value :" + upperLimit);

                    double lowerLimitAsDouble;
                    double upperLimitAsDouble = 0;
                    double.TryParse(lowerValue.ToString(), out lowerLimitAsDouble);
                    double.TryParse(upperValue.ToString(), out upperLimitAsDouble);

                    // Unparsable values become 0 and 0, so lower >= upper holds and the 0 to 100
                    // fallback is used.
                    if (lowerLimitAsDouble >= upperLimitAsDouble || double.IsInfinity(lowerLimitAsDouble) || double.IsInfinity(upperLimitAsDouble))
                    {
                        _YAxisLowerLimit = 0;
                        _BottomFillAreaLimit = 0;
                        _YAxisUpperLimit = 100;
                        _TopFillAreaLimit = 100;
                        if (_OldValueLowervalue != _YAxisLowerLimit || _OldValueUpperLimt != _YAxisUpperLimit)
                        {
                            _OldValueLowervalue = _YAxisLowerLimit;
                            _OldValueUpperLimt = _YAxisUpperLimit;
                            SetYAxisLimit(0, 100);
                        }
                    }
                    else
                    {
                        _YAxisLowerLimit = lowerLimit;
                        _BottomFillAreaLimit = lowerLimit;
                        _YAxisUpperLimit = upperLimit;
                        _TopFillAreaLimit = upperLimit;
                        if (_OldValueLowervalue != _YAxisLowerLimit || _OldValueUpperLimt != _YAxisUpperLimit)
                        {
                            SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);
                            _OldValueLowervalue = _YAxisLowerLimit;
                            _OldValueUpperLimt = _YAxisUpperLimit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds fill layers to the chart already shown, using the current y axis bounds as fill
        /// limits; the next DrawChart replaces that chart.
        /// </summary>
        private void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (_XYChart == null || _ViewPortDataSeriesA == null || _ViewPortTimeStamps == null) return;
            _BottomFillAreaLimit = _XYChart.yAxis().getMinValue();
            _TopFillAreaLimit = _XYChart.yAxis().getMaxValue();
            if (_XYChart != null)
            {
                // Unlike the other handlers, this one casts to ChartItemDefinition and returns
                // when the definition is not of that type.
                var chartDefinition = Definition as ChartItemDefinition;

                if (chartDefinition == null) return;
                var color = -1;
                if (!string.IsNullOrEmpty(chartDefinition.BackColor))
                {
                    int.TryParse(chartDefinition.BackColor, NumberStyles.HexNumber, null, out color);
                }

                //Draw fill area depend upon data and Set area  limit which is link to axis limit
                _BottomFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_BottomFillAreaLimit, color, unchecked((int)0xff000000)));
                _BottomFill.setXData(_ViewPortTimeStamps);
                _BottomFill.setBorderColor(unchecked((int)0xff000000));
                _TopFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_TopFillAreaLimit, unchecked((int)0xff000000), color));
                _TopFill.setXData(_ViewPortTimeStamps);
                _TopFill.setBorderColor(unchecked((int)0xff000000));
                _XYChart.yAxis().setRounding(false, false);
            }
        }

        /// <summary>
        /// Stops sampling and empties the buffers when the data context changes; OnLoaded starts
        /// sampling again.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_IsInitialized)
            {
                if (_DataTimer != null)
                {
                    // The handler is detached here and attached again in OnLoaded, so the two stay
                    // paired across context changes.
                    _DataTimer.Tick -= DataTimer_Tick;
                    _DataTimer.Stop();
                    _DataTimer.Enabled = false;
                }
                if (_DataSeriesA != null)
                {
                    Array.Clear(_DataSeriesA, 0, _CurrentIndex);
                }
                if (_TimeStamps != null)
                {
                    Array.Clear(_TimeStamps, 0, _CurrentIndex);
                }
                _CurrentIndex = 0;
                _IsInitialized = false;
            }
        }

        /// <summary>
        /// Restarts sampling from now after OnDataContextChanged has stopped it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!_IsInitialized)
            {
                if (_DataTimer != null)
                {
                    _DataTimer.Tick += DataTimer_Tick;
                    _NextDataTime = DateTime.Now;
                    _DataTimer.Start();
                    _DataTimer.Enabled = true;
                }
                _IsInitialized = true;
            }
        }

        /// <summary>
        /// A system clock change would leave stored time stamps out of order with new ones, so the
        /// data is cleared and sampling restarts from the new current time.
        /// </summary>
        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            _DataTimer.Stop();
            Array.Clear(_DataSeriesA, 0, _CurrentIndex);
            Array.Clear(_TimeStamps, 0, _CurrentIndex);
            _CurrentIndex = 0;
            // Clears cached culture and time zone data so that DateTime.Now and formatting pick up
            // the new settings.
            CultureInfo.CurrentCulture.ClearCachedData();
            TimeZoneInfo.ClearCachedData();
            _NextDataTime = DateTime.Now;
            _DataTimer.Start();
        }

        /// <summary>
        /// Redraws on every mouse move, with the fill limits taken from the current axis bounds, so
        /// the shading follows scrolling and zooming while the mouse moves.
        /// </summary>
        private void chartViewer_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (_XYChart != null && _XYChart.yAxis() != null)
            {
                _BottomFillAreaLimit = _XYChart.yAxis().getMinValue();
                _TopFillAreaLimit = _XYChart.yAxis().getMaxValue();
                DrawChart(chartViewer);
            }
        }

        #endregion
    }
}
