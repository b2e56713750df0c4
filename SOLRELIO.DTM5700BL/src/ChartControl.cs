/*
 * Plots one device data item as a scrolling time chart, using ChartDirector inside a Windows Forms
 * viewer. A 1000 ms timer samples the item's current value into two parallel fixed-size buffers,
 * one of values and one of timestamps. After each sampling pass it calls updateViewPort, and the
 * ViewPortChanged handler then rebuilds the chart from the visible slice in DrawChart. The y-axis
 * window comes either from fixed limits in the definition or from two device limit items delivered
 * by a subscription, and SetYAxisLimit applies both kinds. Initialize must run first because it
 * builds the viewer, starts the timer and sets the limits, and Dispose tears these down again.
 */
#region References

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ChartDirector;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Controls;
using WFCheckBox = System.Windows.Forms.CheckBox;
using WFPanel = System.Windows.Forms.Panel;
using WFLabel = System.Windows.Forms.Label;
using WFPictureBox = System.Windows.Forms.PictureBox;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Threading;
using System.Runtime.InteropServices;


#endregion
namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Interaction logic for DTMChartControl.xaml
    /// </summary>
    public partial class ChartControl : DataControl
    {
        #region Private Fields

        /// <summary>
        /// Buffer length. The viewer's x full range is 0 to 10000, so a horizontal view-port
        /// fraction times 10000 is an array index. With one sample per 1000 ms interval, the buffer
        /// holds 10000 seconds of history.
        /// </summary>
        private const int _SampleSize = 10001;
        /// <summary>
        /// Slices of the buffers that cover the visible window. DrawChart rebuilds them, and
        /// OnMouseUp reads them but does nothing while they are still null.
        /// </summary>
        private DateTime[] _ViewPortTimeStamps;
        private double[] _ViewPortDataSeriesA;

        // The index of the array slot that will be written in next sampling.
        private int _CurrentIndex = 0;
        /// <summary>
        /// Drives sampling. Its Interval also spaces the stored timestamps and sets the time span
        /// that DrawChart and the home button derive for the x axis.
        /// </summary>
        private System.Windows.Forms.Timer _DataTimer;
        private DateTime _StartTime;
        /// <summary>
        /// Timestamp given to the next sample. Each tick keeps storing samples until this value
        /// catches up with the clock, advancing it one interval per sample, so late ticks are
        /// filled in rather than skipped.
        /// </summary>
        private DateTime _NextDataTime = DateTime.MinValue;
        private double _YAxisLowerLimit; // The y-axis range.
        private double _YAxisUpperLimit; // The y-axis range.

        /// <summary>
        /// Names of the device items that carry the lower and upper y limits in "Device" mode. The
        /// subscription handler looks these names up in each response.
        /// </summary>
        private string _LowerLimitItemName;
        private string _UpperLimitItemName = string.Empty;

        private DeviceDataIntervalSubscription _ChartAxisLimitSubscription;
        private ChartDirector.XYChart _XYChart;
        /// <summary>
        /// Set once SetChartLimit has applied fixed limits or created the device subscription. It
        /// stays false for an unknown mode or a missing variable definition.
        /// </summary>
        private bool _LimitInitialized = false;
        /// <summary>
        /// Values at which the two shaded area layers switch color. DrawChart fills below the
        /// bottom value and above the top value with the definition's back color.
        /// </summary>
        private double _BottomFillAreaLimit;
        private double _TopFillAreaLimit;
        /// <summary>
        /// Latest parsed sample. Besides filling the buffer, it widens the y full range in
        /// SetYAxisLimit. A failed parse in the filling phase leaves it at 0, because TryParse
        /// writes 0 on failure.
        /// </summary>
        private double _DataA;
        private bool _IsInitialized = false;
        private AreaLayer _BottomFill;
        private AreaLayer _TopFill;
        private LineLayer _Layer;
        private DateTime _EndTime = DateTime.MinValue;
        /// <summary>
        /// Eleven x-axis labels, the start time plus ten steps, passed to setDateScale2.
        /// </summary>
        private string[] _LabelList = new string[11];
        /// <summary>
        /// Value and timestamp buffers, indexed together. Slots fill from 0 until _CurrentIndex
        /// reaches _SampleSize. After that, every new sample shifts all slots left by one and lands
        /// in the last slot.
        /// </summary>
        private DateTime[] _TimeStamps = new DateTime[_SampleSize];
        private double[] _DataSeriesA = new double[_SampleSize];
        /// <summary>
        /// Last limits the subscription handler passed to SetYAxisLimit. New limits are compared
        /// with these, so the view port is reset only when a limit actually changes.
        /// </summary>
        private double _OldValueLowervalue;
        private double _OldValueUpperLimt;
        private UIDispatcher _Dispather;
        /// <summary>
        /// True until the first subscription event carrying both limit values has been applied.
        /// </summary>
        private Boolean _Status = true;
        #endregion

        #region Ctor
        public ChartControl()
        {
            InitializeComponent();
            // Registers the ChartDirector license before any chart object is created.
            ChartDirector.Chart.setLicenseCode("XXXX-XXXX-XXXX-XXXX-XXXX-XXXX");
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Sets up the control in order: data item, unit, toolbar icons, title and finally the
        /// chart viewer. It returns quietly, leaving the chart unbuilt and the timer unstarted,
        /// when there is no data item or the definition is not a ChartControlDefinition.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (this.DataItem == null)
            {
                return;
            }

            ChartControlDefinition definition = this.Definition as ChartControlDefinition;
            if (definition == null)
            {
                return;
            }

            this.SetDataItem(this.Definition.DataItem);

            this.SetUnitDataItem(this.DataItem.Definition.Unit);

            LoadToolbarIcons();

            Title.Text = this.Controller.ResourceProvider.GetString(definition.Label);
            Title.Font = new System.Drawing.Font("Arial Bold", 10, System.Drawing.FontStyle.Bold);

            InitChartViewer(chartViewer);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Loads the four toolbar images from the device package and attaches localized tooltips.
        /// Dispose releases these images again.
        /// </summary>
        private void LoadToolbarIcons()
        {
            this.handBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Hand.png"));
            this.zoomInBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomIn.png"));
            this.zoomOutBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomOut.png"));
            this.homeBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Home.jpg"));
            System.Windows.Forms.ToolTip tt = new System.Windows.Forms.ToolTip();
            tt.ShowAlways = true;
            tt.SetToolTip(handBtn, Controller.ResourceProvider.GetString("res_HandPan"));
            tt.SetToolTip(zoomInBtn, Controller.ResourceProvider.GetString("res_ZoomIn"));
            tt.SetToolTip(zoomOutBtn, Controller.ResourceProvider.GetString("res_ZoomOut"));
            tt.SetToolTip(homeBtn, Controller.ResourceProvider.GetString("res_Home"));
        }

        /// <summary>
        /// Opens a named file from the device package, or logs and returns null when no device or
        /// package is available.
        /// </summary>
        private Stream GetImageStream(string ImageResource)
        {
            if (this.Device == null || this.Device.Package == null)
            {
                _Log.Error("ChartControl :: GetImageStream : Device is Null");
                return null;
            }
            return this.Device.Package.GetFileStream(ImageResource);
        }

        /// <summary>
        /// Starts the sampling timer, applies the configured limits and builds an empty first
        /// chart. The timer starts before the definition check, so ticks run even if the method
        /// returns early.
        /// </summary>
        private void InitChartViewer(WinChartViewer viewer)
        {
            //DataTimer
            _DataTimer = new System.Windows.Forms.Timer();
            _DataTimer.Interval = 1000;
            _DataTimer.Tick += new EventHandler(DataTimer_Tick);
            _DataTimer.Start();

            ChartControlDefinition definition = this.Definition as ChartControlDefinition;
            if (definition == null)
            {
                return;
            }

            // Set Chart Limit
            if (!_LimitInitialized)
            {
                // Limit setup runs only once. Running it again after a "Device" setup would add a
                // second subscription.
                SetChartLimit(definition.ChartLimit);
            }

            _XYChart = new ChartDirector.XYChart(700, 460, 0xf4f4f4, 0x000000, 0);
            _XYChart.setPlotArea(60, 35, _XYChart.getWidth() - 120, _XYChart.getHeight() - 90, 0xffffff, -1, -1,
                0xcccccc, ChartDirector.Chart.Transparent);

            // ******** Clip data area to plot area ********
            _XYChart.setClipping(3);

            ChartDirector.LegendBox b = _XYChart.addLegend(55, 5, false, "Arial Bold", 8);
            b.setBackground(ChartDirector.Chart.Transparent);
            b.setRoundedCorners();

            LineLayer layer = _XYChart.addLineLayer2();

            // To check whether the layer is null or not
            if (layer == null)
            {
                _Log.Error("ChartControl :: InitChartViewer : layer is Null");
                return;
            }

            layer.setLineWidth(2);

            _NextDataTime = DateTime.Now;

            // Maps the horizontal full range onto array indexes 0 to 10000.
            viewer.setFullRange("x", 0, _SampleSize - 1);

            // Visible width is MinutesToShow times 60 one-second samples, taken as a fraction of
            // the 10000-index range. For 10 minutes, 600 / 10000 gives a width of 0.06.
            double viewPortSize = definition.MinutesToShow * 60;
            viewer.ViewPortWidth = viewPortSize / (_SampleSize - 1);
            viewer.ViewPortLeft = 0;
            // Zoom-in stops at about 40 samples across the view.
            viewer.ZoomInWidthLimit = 40.0 / (_TimeStamps.Length);

            handBtn.Checked = true;

            viewer.Chart = _XYChart;
        }

        /// <summary>
        /// Rebuilds the whole chart for the current view port and replaces _XYChart each time. It
        /// slices the visible part of the buffers, adds two shaded zone layers and the data line,
        /// computes the x labels and binds the y axis to the vertical view port. It runs from
        /// OnViewPortChanged and on every mouse move.
        /// </summary>
        private void DrawChart(WinChartViewer viewer)
        {
            ChartControlDefinition definition = this.Definition as ChartControlDefinition;
            if (definition == null)
            {
                return;
            }

            // Get the array index corresponding to the left boundary of the view port.
            int startIndex = (int)Math.Floor(viewer.getValueAtViewPort("x", viewer.ViewPortLeft));

            // Get the array index corresponding to the right boundary of the view port.
            int endIndex = (int)Math.Ceiling(viewer.getValueAtViewPort("x", viewer.ViewPortLeft + viewer.ViewPortWidth)) -
                           startIndex + 1;

            // Slice the buffer to obtain the data in the view port.
            _ViewPortTimeStamps = (DateTime[])Chart.arraySlice(_TimeStamps, startIndex, endIndex);
            // endIndex is a count, not an index, since arraySlice takes a start and a length. With
            // left 0.05 and width 0.06, start is 500 and the count is 1100 - 500 + 1 = 601.
            _ViewPortDataSeriesA = (double[])Chart.arraySlice(_DataSeriesA, startIndex, endIndex);

            _XYChart = null;

            // Create a XYChart object of size 700 x 460 pixels, with a light grey (0xf4f4f4) background
            // and black (0x000000) border.
            _XYChart = new ChartDirector.XYChart(700, 460, 0xf4f4f4, 0x000000, 0);

            // Set the plotarea at (70, 40) with white (ffffff) background and light grey (cccccc) grid lines.
            _XYChart.setPlotArea(70, 40, _XYChart.getWidth() - 120, _XYChart.getHeight() - 90, 0xffffff, -1, -1,
                0xcccccc, ChartDirector.Chart.Transparent);

            // ******** Clip data area to plot area ********
            _XYChart.setClipping(3);

            //Color for Bottom Fill AreaLimit
            int backcolor = -1;
            // BackColor is a hex color string read with int.Parse, which throws on a non-hex
            // value. With no color set, -1 is passed to ChartDirector.
            if (!string.IsNullOrEmpty(definition.BackColor))
            {
                backcolor = int.Parse(definition.BackColor, System.Globalization.NumberStyles.HexNumber);
            }
            // yZoneColor gives the back color below _BottomFillAreaLimit and transparency above
            // it. As a result, only the part of this filled area that lies below the lower limit
            // shows.
            _BottomFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_BottomFillAreaLimit, backcolor, Chart.Transparent));
            _BottomFill.setXData(_ViewPortTimeStamps);
            _BottomFill.setBorderColor(Chart.Transparent);

            //Color for Top Fill AreaLimit
            _TopFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_TopFillAreaLimit, Chart.Transparent, backcolor));
            // Mirror of the bottom layer: only the part of the filled area above _TopFillAreaLimit
            // is colored.
            _TopFill.setXData(_ViewPortTimeStamps);
            _TopFill.setBorderColor(Chart.Transparent);

            _XYChart.yAxis().setRounding(false, false);

            // Add a legend box at (55, 5) using horizontal layout. Use 8pt Arial Bold font, with transparent background.
            ChartDirector.LegendBox b = _XYChart.addLegend(55, 5, false, "Arial Bold", 8);
            b.setBackground(Chart.Transparent);
            b.setRoundedCorners();

            // Add a line layer with 2 pixel lines and the set data
            _Layer = _XYChart.addLineLayer2();
            _Layer.setLineWidth(2);
            _Layer.setXData(_ViewPortTimeStamps);
            // The line uses the same back color, and UnitText serves as both its legend name and
            // the y-axis title.
            _Layer.addDataSet(_ViewPortDataSeriesA, backcolor, UnitText);

            // Set axis titles using 10pt Arial Bold
            _XYChart.yAxis().setTitle(UnitText, "Arial Bold", 10);
            _XYChart.xAxis().setTitle(Controller.ResourceProvider.GetString("res_TimeSec"), "Arial Bold", 10);
            _XYChart.xAxis().setTickDensity(45);

            // The x-axis end is derived from the start and the sample count, not read from the
            // last timestamp. For example, 301 visible samples at 1000 ms put the end 300 s after
            // the start. Math.Max keeps a one-sample slice one interval wide.
            _StartTime = _ViewPortTimeStamps[0];
            _EndTime = (_ViewPortTimeStamps[0].AddMilliseconds(
                    _DataTimer.Interval * Math.Max(1, _ViewPortTimeStamps.Length - 1)));

            // The first attempt uses ten one-minute steps, which match a ten-minute window
            // exactly.
            for (int i = 0; i < 11; i++)
            {
                if (i == 0)
                {
                    _LabelList[i] = ((_StartTime.AddSeconds(i))).ToString("HH:mm:ss");
                }
                else
                {
                    _LabelList[i] = (_StartTime.AddSeconds(i * 60)).ToString("HH:mm:ss");
                }
            }

            // When the window is not ten minutes long, the labels are spread evenly instead; for a
            // 300 s window the step is 300 / 10 = 30 s. TotalSeconds comes out whole here because
            // the end is the start plus a multiple of 1000 ms.
            if (_EndTime.ToString("HH:mm:ss") != _LabelList[(_LabelList.Length - 1)])
            {
                TimeSpan diff = _EndTime.Subtract(_StartTime);
                int diiferent60 = int.Parse(diff.TotalSeconds.ToString()) / 10;
                for (int j = 0; j < 11; j++)
                {
                    if (j == 0)
                    {
                    _LabelList[j] = (_StartTime.AddSeconds(j)).ToString("HH:mm:ss");
                    }
                    else
                    {
                        _LabelList[j] = (_StartTime.AddSeconds(j * diiferent60)).ToString("HH:mm:ss");
                    }
                }
            }

            // Until the first sample is stored, the timestamps are still default values, so the
            // date scale is set only once _CurrentIndex is above 0.
            if (_CurrentIndex > 0)
            {
                _XYChart.xAxis().setDateScale2(_StartTime, _EndTime, _LabelList);
                _XYChart.xAxis().setLabelFormat("{value|hh:nn:ss}");
                _XYChart.xAxis().setLabelStyle("Arial", 8, 0, 20);
            }

            // Ties the y axis to the vertical view port, which SetYAxisLimit sets and which
            // vertical zooming or panning changes.
            viewer.syncLinearAxisWithViewPort("y", _XYChart.yAxis());
            _XYChart.yAxis().setRounding(false, false);
            viewer.Chart = _XYChart;
        }

        /// <summary>
        /// Applies the definition's limit mode. "Fixed" parses the lower and upper limits from the
        /// definition, turns any unparsable value into 0, and applies them at once. "Device"
        /// subscribes to the variable's two limit items and leaves applying them to the
        /// subscription handler. An empty or other value changes nothing.
        /// </summary>
        private void SetChartLimit(string chartLimit)
        {
            float upperLimit;
            float lowerLimit;

            if (!string.IsNullOrEmpty(chartLimit))
            {
                switch (chartLimit)
                {
                    case "Fixed":

                        float.TryParse((Definition as ChartControlDefinition).LowerLimit, out lowerLimit);

                        float.TryParse((Definition as ChartControlDefinition).UpperLimit, out upperLimit);

                        _YAxisLowerLimit = lowerLimit;
                        _BottomFillAreaLimit = lowerLimit;

                        _YAxisUpperLimit = upperLimit;
                        _TopFillAreaLimit = upperLimit;

                        SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);

                        _LimitInitialized = true;
                        break;

                    case "Device":
                        VariableDefinition varDef = Controller.Device.GetVariableDefinition(DataItem.Name);

                        if (varDef != null)
                        {
                            _LowerLimitItemName = varDef.LowerLimit;
                            _UpperLimitItemName = varDef.UpperLimit;

                            _ChartAxisLimitSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(),
                                Controller.Device);
                            _ChartAxisLimitSubscription.AddItem(new Item(_LowerLimitItemName));
                            _ChartAxisLimitSubscription.AddItem(new Item(_UpperLimitItemName));
                            _ChartAxisLimitSubscription.PublishingInterval = 4;
                            _ChartAxisLimitSubscription.Priority = 1;
                            Controller.Device.AddSubscription(_ChartAxisLimitSubscription);

                            _Dispather = new UIDispatcher(_ChartAxisLimitSubscription);

                            _Dispather.DeviceSubscriptionEvent += ChartAxisLimitSubscription_DeviceSubscriptionEvent;

                            _ChartAxisLimitSubscription.Subscribe();

                            _LimitInitialized = true;
                        }
                        break;
                }
            }
        }

        //Set new Limit for Chart
        private void SetYAxisLimit(double lowerLimit, double upperLimit)
        {
            // Pads the y full range around the limits, then sets the vertical view port to show
            // just lower to upper. A NaN or infinite latest sample is treated as 0 before it is
            // used as padding.
            if ((double.IsNaN(_DataA)) || (double.IsInfinity(_DataA)))
            {
                _DataA = 0;
            }
            // When the latest sample is negative and either limit condition holds, the padding is
            // 500 minus the sample. For example, sample -20 with limits -50..100 gives a full
            // range of -570..620. Otherwise the padding is 500 plus the sample, so sample 10 with
            // limits 0..100 gives -510..610.
            if (_DataA < 0 && lowerLimit < 0)
            {
                chartViewer.setFullRange("y", lowerLimit + (_DataA - 500), (upperLimit - (_DataA - 500)));
            }
            else if (_DataA < 0 && upperLimit > 0)
            {
                chartViewer.setFullRange("y", lowerLimit + (_DataA - 500), (upperLimit - (_DataA - 500)));
            }
            else
            {
                chartViewer.setFullRange("y", lowerLimit - (_DataA + 500), upperLimit + (_DataA + 500));
            }
            // Example with sample 0 and limits 0..100: the full range is -500..600. The top
            // becomes 1 - 600/1100 and the height 100/1100, so the view covers exactly 0..100.
            chartViewer.ViewPortTop = 1 - chartViewer.getViewPortAtValue("y", upperLimit);
            chartViewer.ViewPortHeight = 1 - chartViewer.getViewPortAtValue("y", lowerLimit) - chartViewer.ViewPortTop;

            // View port has changed, need to draw the chart immediately
            chartViewer.updateViewPort(true, false);
        }

        /// <summary>
        /// Drops the oldest element and appends the new one at the end by copying every slot one
        /// place left. Each call therefore makes a pass over all 10001 slots.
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

        /// <summary>
        /// Releases what the control set up. It removes the limit subscription from the device,
        /// detaches the viewer, button and data-context handlers, disposes the viewer and toolbar
        /// images, and stops the timer. Fields are null-checked before use.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this.Controller != null && _ChartAxisLimitSubscription != null)
                {
                    // The subscription is looked up by name on the device and removed only if the
                    // device still holds it.
                    var subscription = this.Controller.Device.GetSubscription(_ChartAxisLimitSubscription.Name);
                    if (subscription != null)
                    {
                        this.Controller.Device.RemoveSubscription(subscription);
                    }
                }

                if (this.chartViewer != null)
                {
                    this.chartViewer.MouseUp -= OnMouseUp;
                    this.chartViewer.MouseMove -= chartViewer_MouseMove;
                    this.chartViewer.ViewPortChanged -= OnViewPortChanged;
                    this.chartViewer.Dispose();
                    this.chartViewer.Chart = null;
                }

                if (_Dispather != null)
                {
                    _Dispather.DeviceSubscriptionEvent -= ChartAxisLimitSubscription_DeviceSubscriptionEvent;
                }

                if (_XYChart != null)
                {
                    _XYChart = null;
                }

                if (handBtn != null && handBtn.BackgroundImage != null)
                {
                    handBtn.CheckedChanged -= OnHandBtnCheckedChanged;
                    handBtn.BackgroundImage.Dispose();
                    handBtn.BackgroundImage = null;
                }

                if (zoomInBtn != null && zoomInBtn.BackgroundImage != null)
                {
                    zoomInBtn.CheckedChanged -= OnZoomInBtnCheckedChanged;
                    zoomInBtn.BackgroundImage.Dispose();
                    zoomInBtn.BackgroundImage = null;
                }

                if (zoomOutBtn != null && zoomOutBtn.BackgroundImage != null)
                {
                    zoomOutBtn.CheckedChanged -= OnZoomOutBtnCheckedChanged;
                    zoomOutBtn.BackgroundImage.Dispose();
                    zoomOutBtn.BackgroundImage = null;
                }

                if (homeBtn != null && homeBtn.BackgroundImage != null)
                {
                    homeBtn.CheckedChanged -= OnHomeBtnCheckedChanged;
                    homeBtn.BackgroundImage.Dispose();
                    homeBtn.BackgroundImage = null;
                }

                // Tick
                if (_DataTimer != null)
                {
                    // Detached and stopped so that no later tick touches the disposed viewer.
                    _DataTimer.Tick -= DataTimer_Tick;
                    _DataTimer.Stop();
                    _DataTimer.Enabled = false;
                }

                this.DataContextChanged -= OnDataContextChanged;

                if (WindowsFormHost1 != null)
                {
                    this.WindowsFormHost1.Dispose();
                    this.WindowsFormHost1 = null;
                }
            }
            base.Dispose(disposable);
        }

        #endregion

        #region Private Handlers
        /// <summary>
        /// Keeps the right edge of the view from passing the newest sample. With _CurrentIndex 300
        /// and width 0.06, the limit is 0.03 and the left edge is pulled back to max(0, 0.03 -
        /// 0.06) = 0. It then takes the fill limits from the current y-axis range and redraws when
        /// ChartDirector asks for it.
        /// </summary>
        private void OnViewPortChanged(Object sender, ChartDirector.WinViewPortEventArgs e)
        {
            if ((chartViewer.ViewPortLeft + chartViewer.ViewPortWidth) > ((double)_CurrentIndex / (_SampleSize - 1)))
            {
                chartViewer.ViewPortLeft = Math.Max(0, (double)_CurrentIndex / (_SampleSize - 1) - chartViewer.ViewPortWidth);
            }
            if (_XYChart != null && _XYChart.yAxis() != null)
            {
                _BottomFillAreaLimit = _XYChart.yAxis().getMinValue();
                _TopFillAreaLimit = _XYChart.yAxis().getMaxValue();
                if (e.NeedUpdateChart)
                {
                    DrawChart(chartViewer);
                }
            }
        }

        /// <summary>
        /// Runs every 1000 ms and does nothing without a data item or device value. While the
        /// device is online, it stores one sample per elapsed interval and then triggers a redraw
        /// through updateViewPort. While the device is offline, it empties the buffers and restarts
        /// the schedule from now.
        /// </summary>
        private void DataTimer_Tick(object sender, EventArgs e)
        {
            if ((this.DataItem == null) || (this.DataItem.DeviceValue == null))
            {
                return;
            }
            else if (this.Device.DeviceCommunicationStatus != CommunicationStatus.Offline)
            {
                if (this.Definition is ChartControlDefinition)
                {
                    // Catch-up loop. A tick arriving 2.5 s after _NextDataTime stores three
                    // samples one interval apart, all carrying the current device value.
                    while (_NextDataTime < DateTime.Now)
                    {
                        if (_CurrentIndex < _SampleSize)
                        {
                            // If the device value does not parse, the slot keeps whatever it held
                            // before, but the index still advances.
                            if (double.TryParse(this.DataItem.DeviceValue.ToString(), out _DataA))
                            {
                                _DataSeriesA[_CurrentIndex] = _DataA;
                                _TimeStamps[_CurrentIndex] = _NextDataTime;
                            }

                            // Keep the view port following the latest data.
                            if ((_CurrentIndex - 1) == (Math.Ceiling(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft + chartViewer.ViewPortWidth))))
                            {
                                chartViewer.ViewPortLeft = (double)_CurrentIndex / (_SampleSize - 1) - chartViewer.ViewPortWidth;
                            }

                            ++_CurrentIndex;
                        }
                        else
                        {
                            // drop the oldest first
                            double newValue;
                            // Once the buffer is full, a failed parse keeps the previous _DataA,
                            // so the last value is repeated rather than replaced by 0.
                            if (double.TryParse(this.DataItem.DeviceValue.ToString(), out newValue)) _DataA = newValue;
                            ShiftData(_DataSeriesA, _DataA);
                            ShiftData(_TimeStamps, _NextDataTime);
                        }

                        _NextDataTime = _NextDataTime.AddMilliseconds(_DataTimer.Interval);
                    }

                    chartViewer.updateViewPort(true, false);
                }
            }
            else
            {
                {
                    // Only the filled part is cleared. Restarting _NextDataTime from now keeps the
                    // loop from backfilling the offline period once the device returns.
                    Array.Clear(_DataSeriesA, 0, _CurrentIndex);
                    Array.Clear(_TimeStamps, 0, _CurrentIndex);

                    _CurrentIndex = 0;
                    _NextDataTime = DateTime.Now;

                    _Log.Debug("ChartControl :: Device communication is aborted or Disconnected : Cleared all the data from arrayList and currentIndex set to 0");
                }
            }
        }

        /// <summary>
        /// Pan mode: dragging scrolls in both directions.
        /// </summary>
        private void OnHandBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.ScrollOnDrag;
                chartViewer.ScrollCursor = System.Windows.Forms.Cursors.Hand;
                chartViewer.ZoomDirection = WinChartDirection.HorizontalVertical;
                chartViewer.ScrollDirection = WinChartDirection.HorizontalVertical;
            }
        }
        private void OnZoomInBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.ZoomIn;
            }
        }

        private void OnZoomOutBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.ZoomOut;
            }
        }
        /// <summary>
        /// Home returns to the default width at the newest data and re-applies the stored y limits.
        /// The left edge is first set so the view ends at the buffer end, and the ViewPortChanged
        /// handler then pulls it back to _CurrentIndex.
        /// </summary>
        private void OnHomeBtnCheckedChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.Default;
                ChartControlDefinition definition = Definition as ChartControlDefinition;

                double viewPortSize = definition.MinutesToShow * 60;
                chartViewer.ViewPortWidth = viewPortSize / (_SampleSize - 1);
                chartViewer.ViewPortLeft = 1 - chartViewer.ViewPortWidth;

                // Get the array index corresponding to the left boundary of the view port.
                int startIndex = (int)Math.Floor(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft));

                // Get the array index corresponding to the right boundary of the view port.
                int endIndex = (int)Math.Ceiling(chartViewer.getValueAtViewPort("x", 
                    chartViewer.ViewPortLeft + chartViewer.ViewPortWidth)) - startIndex + 1;

                // Slice the buffer to obtain the data in the view port.
                DateTime[] viewPortTimeStamps = (DateTime[])Chart.arraySlice(_TimeStamps, startIndex, endIndex);
                double[] viewPortDataSeriesA = (double[])Chart.arraySlice(_DataSeriesA, startIndex, endIndex);

                // To Update Chart
                _StartTime = viewPortTimeStamps[0];
                _EndTime = (viewPortTimeStamps[0].AddMilliseconds(
                        _DataTimer.Interval * Math.Max(1, viewPortTimeStamps.Length - 1)));
                // Updates the x scale of the current chart with the existing labels before the
                // redraw.
                _XYChart.xAxis().setDateScale2(_StartTime, _EndTime, _LabelList);

                // SetYAxisLimit already updates the view port, and the call after it redraws
                // again.
                SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);

                chartViewer.updateViewPort(true, false);
            }
        }

        /// <summary>
        /// Handles limit updates from the device. The first event with both values applies them
        /// without comparison; later events apply only limits that differ from the last applied
        /// pair. Limits that are not strictly ascending, or are infinite, are replaced by 0..100.
        /// Two unparsable values both become 0, so they also fall back to 0..100.
        /// </summary>
        void ChartAxisLimitSubscription_DeviceSubscriptionEvent(object sender, Client.SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains(_LowerLimitItemName) &&
                eventArgs.Response.ResultCollection.Contains(_UpperLimitItemName))
            {
                object lowerLimitObj = eventArgs.Response.ResultCollection[_LowerLimitItemName].Value;

                object upperLimitObj = eventArgs.Response.ResultCollection[_UpperLimitItemName].Value;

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
               

                if ((lowerLimitObj != null) && (upperLimitObj != null))
                {
                    float upperLimit;
                    float lowerLimit;

                    // Convert Limits to float
                    float.TryParse(lowerLimitObj.ToString(), out lowerLimit);
                    float.TryParse(upperLimitObj.ToString(), out upperLimit);
                    _Log.Info("DTMChartControl :: Subscription Event : Lower Limit value :" + lowerLimit.ToString());
                    _Log.Info("DTMChartControl :: Subscription Event : Upper Limit value :" + upperLimit.ToString());

                    // Convert limits from string to Double
                    double lowerLimitAsDouble;
                    double upperLimitAsDouble = 0;
                    double.TryParse(lowerLimitObj.ToString(), out lowerLimitAsDouble);
                    double.TryParse(upperLimitObj.ToString(), out upperLimitAsDouble);

                    // The check uses the double parses, while the stored limits come from the
                    // float parses.
                    if (lowerLimitAsDouble >= upperLimitAsDouble || double.IsInfinity(lowerLimitAsDouble) || double.IsInfinity(upperLimitAsDouble))
                    {
                        _YAxisLowerLimit = 0;
                        _BottomFillAreaLimit = 0;

                        _YAxisUpperLimit = 100;
                        _TopFillAreaLimit = 100;
                        if (( _OldValueLowervalue != _YAxisLowerLimit) || ( _OldValueUpperLimt != _YAxisUpperLimit))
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
                        if (( _OldValueLowervalue != _YAxisLowerLimit) || ( _OldValueUpperLimt != _YAxisUpperLimit))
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
        /// Takes the fill limits from the current y-axis range and adds two more shaded zone layers
        /// to the chart already shown, using the back color of a ChartItemDefinition. It returns
        /// unchanged when no chart has been drawn yet or the definition is not that type.
        /// </summary>
        private void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((_XYChart == null) || (_ViewPortDataSeriesA == null) || (_ViewPortTimeStamps == null))
            {
                return;
            }

            _BottomFillAreaLimit = _XYChart.yAxis().getMinValue();
            _TopFillAreaLimit = _XYChart.yAxis().getMaxValue();

            if (_XYChart != null)
            {
                ChartItemDefinition chartItemDefinition = Definition as ChartItemDefinition;
                if (chartItemDefinition == null)
                {
                    return;
                }
                //Color for Bottom Fill AreaLimit
                int backcolor = -1;
                if (!string.IsNullOrEmpty(chartItemDefinition.BackColor))
                {
                    backcolor = int.Parse(chartItemDefinition.BackColor, System.Globalization.NumberStyles.HexNumber);
                }
                _BottomFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_BottomFillAreaLimit, backcolor, Chart.Transparent));
                _BottomFill.setXData(_ViewPortTimeStamps);
                _BottomFill.setBorderColor(Chart.Transparent);

                //Color for Top Fill AreaLimit
                _TopFill = _XYChart.addAreaLayer(_ViewPortDataSeriesA, _XYChart.yZoneColor(_TopFillAreaLimit, Chart.Transparent, backcolor));
                _TopFill.setXData(_ViewPortTimeStamps);
                _TopFill.setBorderColor(Chart.Transparent);

                _XYChart.yAxis().setRounding(false, false);
            }
        }

        /// <summary>
        /// When _IsInitialized is set, stops the sampling timer with Tick detached, so it does not
        /// resume, and empties the filled part of the buffers.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_IsInitialized == true)
            {
                // Stop The timer
                if (_DataTimer != null)
                {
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
        /// After a system clock change, the buffered timestamps no longer line up with
        /// DateTime.Now. The buffers are emptied, culture and time zone caches are dropped so new
        /// settings are read, and sampling restarts from the new time. Without the reset, a clock
        /// set back would stall the catch-up loop until the old time came round again.
        /// </summary>
        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            _DataTimer.Stop();
            Array.Clear(_DataSeriesA, 0, _CurrentIndex);
            Array.Clear(_TimeStamps, 0, _CurrentIndex);
            _CurrentIndex = 0;

            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            TimeZoneInfo.ClearCachedData();
            
            _NextDataTime = DateTime.Now;
            _DataTimer.Start();
        }
        /// <summary>
        /// Redraws on every mouse move, with the fill limits taken from the current y-axis range.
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
