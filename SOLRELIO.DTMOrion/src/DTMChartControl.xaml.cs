namespace SOLRELIO.DTMOrion
{
	#region Namespace
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.Drawing;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Timers;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Threading;

	using ChartDirector;

	using SOLRELIO.Common;
	using SOLRELIO.Configuration;
	using SOLRELIO.Data;
	using SOLRELIO.DTM;
	using SOLRELIO.Client;

	using SOLRELIO.Controls;
	#endregion Namespace
	/// <summary>
	/// Interaction logic for DTMChartControl.xaml
	/// </summary>
	public partial class ChartControl : DataControl
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartControl"/> class.
		/// </summary>
		public ChartControl()
		{
			this.InitializeComponent();

			Chart.setLicenseCode("YOUR-CHARTDIRECTOR-LICENSE-CODE");
		}
		#endregion Constructors

		#region Private Fields

		/// <summary>
		/// _SampleSize
		/// </summary>
		private const int _SampleSize = 10001;

		/// <summary>
		/// _TimeStamps
		/// </summary>
		private DateTime[] _TimeStamps = new DateTime[ChartControl._SampleSize];
		
		/// <summary>
		/// _DataSeriesA
		/// </summary>
		private double[] _DataSeriesA = new double[ChartControl._SampleSize];

		/// <summary>
		/// _ViewPortTimeStamps
		/// </summary>
		private DateTime[] _ViewPortTimeStamps;
		
		/// <summary>
		/// _ViewPortDataSeriesA
		/// </summary>
		private double[] _ViewPortDataSeriesA;

		/// <summary>
		/// _CurrentIndex
		/// </summary>
		private int _CurrentIndex;

		/// <summary>
		/// _DataTimer
		/// </summary>
		private System.Windows.Forms.Timer _DataTimer;
		
		/// <summary>
		/// _NextDataTime
		/// </summary>
		private DateTime _NextDataTime = DateTime.MinValue;
		
		/// <summary>
		/// _StartTime
		/// </summary>
		private DateTime _StartTime = System.DateTime.MinValue;

		/// <summary>
		/// _EndTime
		/// </summary>
		private DateTime _EndTime = System.DateTime.MinValue;

		/// <summary>
		/// YAxisLowerLimit
		/// </summary>
		private double _YAxisLowerLimit;

		/// <summary>
		/// YAxisUpperLimit
		/// </summary>
		private double _YAxisUpperLimit;

		/// <summary>
		/// UpperLimitItemName
		/// </summary>
		private string _UpperLimitItemName = string.Empty;

		/// <summary>
		/// LowerLimitItemName
		/// </summary>
		private string _LowerLimitItemName;

		/// <summary>
		/// Subscription for the Y axis limit items of the device
		/// </summary>
		private SOLRELIO.Client.DeviceDataIntervalSubscription _ChartAxisLimitSubscription;
	
		/// <summary>
		/// _XYChart
		/// </summary>
		private XYChart _XYChart;
	
		/// <summary>
		/// _LabelList
		/// </summary>
		private string[] _LabelList = new string[11];

		/// <summary>
		/// _LimitInitialized
		/// </summary>
		private bool _LimitInitialized;

		/// <summary>
		/// _BottomFillAreaLimit
		/// </summary>
		private double _BottomFillAreaLimit;
		
		/// <summary>
		/// _TopFillAreaLimit
		/// </summary>
		private double _TopFillAreaLimit;

		/// <summary>
		/// dataA
		/// </summary>
		private double _DataA;

		/// <summary>
		/// isInitialized
		/// </summary>
		private bool _IsInitialized;

		/// <summary>
		/// bFill
		/// </summary>
		private AreaLayer _BottomFill;

		/// <summary>
		/// tFill
		/// </summary>
		private AreaLayer _TopFill;

		/// <summary>
		/// Status
		/// </summary>
		private bool _Status = true;

		/// <summary>
		/// layer
		/// </summary>
		private LineLayer _Layer;

		/// <summary>
		/// OldValueLowervalue
		/// </summary>
		private double _OldValueLowervalue;

		/// <summary>
		/// OldValueUpperLimt
		/// </summary>
		private double _OldValueUpperLimt;
		
		#endregion Private Fields

		#region Public Methods

		/// <summary>
		/// Initalize  Override Class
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

			this.LoadToolbarIcons();

			this.Title.Text = Controller.ResourceProvider.GetString(definition.Label);
			this.Title.Font = new System.Drawing.Font("Arial Bold", 10, System.Drawing.FontStyle.Bold);

			this.InitChartViewer(this.chartViewer);
		}
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Load the Toolbar icons
		/// </summary>
		private void LoadToolbarIcons()
		{
			handBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Hand.png"));
			zoomInBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomIn.png"));
			zoomOutBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomOut.png"));
			homeBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Home.jpg"));

			System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
			toolTip.ShowAlways = true;
			
			toolTip.SetToolTip(handBtn, Controller.ResourceProvider.GetString("res_HandPan"));
			toolTip.SetToolTip(zoomInBtn, Controller.ResourceProvider.GetString("res_ZoomIn"));
			toolTip.SetToolTip(zoomOutBtn, Controller.ResourceProvider.GetString("res_ZoomOut"));
			toolTip.SetToolTip(homeBtn, Controller.ResourceProvider.GetString("res_Home"));
		}

		/// <summary>
		/// Get the Tools Bar image steam
		/// </summary>
		/// <param name="ImageResource">string</param>
		/// <returns>System.IO.Stream</returns>
		private System.IO.Stream GetImageStream(string ImageResource)
		{
            if (Device == null || Device.Package == null)
            {
                this._Log.Error("ChartControl :: GetImageStream : Device is Null");
                return null;
            }
			System.IO.Stream imageStream = Device.Package.GetFileStream(ImageResource);
			return imageStream;
		}

		/// <summary>
		/// Initialize the ChartViewer
		/// </summary>
		/// <param name="viewer">WinChartViewer</param>
		private void InitChartViewer(WinChartViewer viewer)
		{
			// Sampling starts even when the definition is missing and this method returns early.
			this._DataTimer = new System.Windows.Forms.Timer();
			this._DataTimer.Interval = 1000;
			this._DataTimer.Tick += new EventHandler(DataTimer_Tick);
			this._DataTimer.Start();

			ChartControlDefinition definition = this.Definition as ChartControlDefinition;
			if (definition == null)
			{
				return;
			}
			// Limits are set only once. Device limits come from a subscription that is created
			// only on the first call.
			if (!_LimitInitialized)
			{
				SetChartLimit(definition.ChartLimit);
			}

			// Create an XYChart object of size 700 x 310 pixels, with a light grey (0xf4f4f4)
            // background, a black border, and use 1 pixel 3D border effect.
            this._XYChart = new XYChart(700, 310, 0xf4f4f4, 0x000000, 1);

			// Set the plotarea at (70, 35) with width 80 pixels less than chart width, and height 90
			// pixels less than chart height. Use white (ffffff) background. Set the horizontal grid
			// to grey (0xcccccc) and the vertical grid to transparent.
            this._XYChart.setPlotArea(70, 35, this._XYChart.getWidth() - 80, this._XYChart.getHeight() - 90, 0xffffff, -1, -1, 0xcccccc, Chart.Transparent);

			// As the data can lie outside the plotarea in a zoomed chart, we need enable clipping.
            this._XYChart.setClipping(3);
            
			// Add a legend box at (55, 5) with horizontal layout, using 8pt Arial Bold as font.
			// Set the background to Transparent and use rounded corners.
            LegendBox b = this._XYChart.addLegend(55, 5, false, "Arial Bold", 8);
			b.setBackground(Chart.Transparent);
			b.setRoundedCorners();

			// Add a line layer to the chart and set the line width to 2 pixels
            LineLayer layer = this._XYChart.addLineLayer2();
			if(layer == null)
			{
				this._Log.Error("ChartControl :: InitChartViewer : layer is Null");
				return;
			}
			layer.setLineWidth(2);

			this._NextDataTime = System.DateTime.Now;

			// Initialize the WinChartViewer
			viewer.setFullRange("x", 0, _SampleSize - 1);
			double initialTimeRange = definition.MinutesToShow * 60;
			// Each sample is one second, so the viewport width is the seconds shown divided by the
			// 10000 index steps. Example: 10 minutes gives 600/10000 = 0.06.
			viewer.ViewPortWidth = initialTimeRange / (_SampleSize - 1);
			viewer.ViewPortLeft = 0;
			// The zoom-in limit keeps at least 40 samples (about 40 seconds) visible.
			viewer.ZoomInWidthLimit = 40.0 / _TimeStamps.Length;

			handBtn.Checked = true;
			viewer.Chart = this._XYChart;			
			WindowsFormHost1.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Redraw the Chart
		/// </summary>
		/// <param name="viewer">WinChartViewer</param>
		private void DrawChart(WinChartViewer viewer)
		{
			ChartControlDefinition definition = this.Definition as ChartControlDefinition;
			if (definition == null)
			{
				return;
			}
			// Get the start date and end date that are visible on the chart.
			int viewPortStartDate = (int)Math.Floor(viewer.getValueAtViewPort("x", viewer.ViewPortLeft));
			int viewPortEndDate = (int)Math.Ceiling(viewer.getValueAtViewPort("x", viewer.ViewPortLeft + viewer.ViewPortWidth));

			// Extract the part of the data array that are visible.
			int viewPortLength = viewPortEndDate - viewPortStartDate + 1;

			// Extract the part of the arrays that are visible.
			this._ViewPortTimeStamps = (DateTime[])Chart.arraySlice(this._TimeStamps, viewPortStartDate, viewPortLength);
			this._ViewPortDataSeriesA = (double[])Chart.arraySlice(this._DataSeriesA, viewPortStartDate, viewPortLength);

			this._XYChart = null;
			// Create an XYChart object of size 700 x 310 pixels, with a light grey (0xf4f4f4)
			// background, a black border, and 1 pixel 3D border effect.
			this._XYChart = new XYChart(700, 310, 0xf4f4f4, 0x000000, 1);


			// Set the plotarea at (65, 35) with width 80 pixels less than chart width, and height 90
			// pixels less than chart height. Use white (ffffff) background. Set the horizontal grid
			// to grey (0xcccccc) and the vertical grid to transparent.
			this._XYChart.setPlotArea(65, 35, this._XYChart.getWidth() - 80, this._XYChart.getHeight() - 90, 0xffffff, -1, -1, 0xcccccc, Chart.Transparent);

			// As the data can lie outside the plotarea in a zoomed chart, we need enable clipping.
			this._XYChart.setClipping(3);

            // Convert Back Color when empty
            int backColor = -1;
            // BackColor is a hex RGB string. If it is empty, -1 is used for both the fill colour
            // and the line colour.
            if (!string.IsNullOrEmpty(definition.BackColor))
            {
                backColor = int.Parse(definition.BackColor, System.Globalization.NumberStyles.HexNumber);
            }
            // The lower band fills the area below _BottomFillAreaLimit and the upper band fills
            // the area above _TopFillAreaLimit, both in the back colour. Values between the limits
            // are not filled.
            this._BottomFill = this._XYChart.addAreaLayer(this._ViewPortDataSeriesA, this._XYChart.yZoneColor(_BottomFillAreaLimit, backColor, Chart.Transparent));
			this._BottomFill.setXData(this._ViewPortTimeStamps);
			this._BottomFill.setBorderColor(Chart.Transparent);

			this._TopFill = this._XYChart.addAreaLayer(this._ViewPortDataSeriesA, _XYChart.yZoneColor(_TopFillAreaLimit, Chart.Transparent, backColor));
			this._TopFill.setXData(this._ViewPortTimeStamps);
			this._TopFill.setBorderColor(Chart.Transparent);
			this._XYChart.yAxis().setRounding(false,false);
			// Add a legend box at (55, 5) with horizontal layout, using 8pt Arial Bold as font.
			// Set the background to Transparent and use rounded corners.
			LegendBox b = this._XYChart.addLegend(55, 5, false, "Arial Bold", 8);
            b.setBackground(Chart.Transparent);
			b.setRoundedCorners();

			// Add a line layer to the chart and set the line width to 2 pixels
			this._Layer = this._XYChart.addLineLayer2();
            this._Layer.setLineWidth(2);

            this._Layer.setXData(this._ViewPortTimeStamps);
	        this._Layer.addDataSet(this._ViewPortDataSeriesA, backColor, this.UnitText);

			this._XYChart.yAxis().setTitle(UnitText, "Arial Bold", 10);

            this._XYChart.xAxis().setTitle(Controller.ResourceProvider.GetString("res_TimeSec"), "Arial Bold", 10);

			this._XYChart.xAxis().setTickDensity(45);

			//Set the x-axis scale
			this._StartTime = _ViewPortTimeStamps[0];
			// The end time is derived from the sample count, not the last timestamp. Example: 601
			// visible samples give start + 600 s, and a single sample still gives a 1 s span.
			this._EndTime = _ViewPortTimeStamps[0].AddMilliseconds(this._DataTimer.Interval * (Math.Max(1, this._ViewPortTimeStamps.Length - 1)));
            
			// First guess: labels one minute apart, 0, 60, … 600 s. This fits only a 10-minute
			// view.
			for (int arrayIndex = 0; arrayIndex < _LabelList.Length; arrayIndex++)
			{
				if (arrayIndex == 0)
				{
                    this._LabelList[arrayIndex] = this._StartTime.AddSeconds(arrayIndex).ToString("HH:mm:ss");
				}
				else
				{
                    this._LabelList[arrayIndex] = this._StartTime.AddSeconds(arrayIndex * 60).ToString("HH:mm:ss");
				}
			}

			// If the guess does not end at _EndTime, the span is split into 10 equal steps in
			// whole seconds.
			if (this._EndTime.ToString("HH:mm:ss") != this._LabelList[this._LabelList.Length - 1])
			{
                TimeSpan ts = this._EndTime.Subtract(this._StartTime);
				// This parses the string form of TotalSeconds, so it works only when the span is a
				// whole number of seconds. Example: a 300 s span gives 30 s steps.
				int valuetoAdd = int.Parse(ts.TotalSeconds.ToString()) / 10;
				for (int labelIndex = 0; labelIndex < _LabelList.Length; labelIndex++)
				{
					if (labelIndex == 0)
					{
                        this._LabelList[labelIndex] = this._StartTime.AddSeconds(labelIndex).ToString("HH:mm:ss");
					}
					else
					{
                        this._LabelList[labelIndex] = this._StartTime.AddSeconds(labelIndex * valuetoAdd).ToString("HH:mm:ss");
					}
				}
			}
			
			// A date scale is set only after at least one sample exists.
			if (_CurrentIndex > 0)
			{
				this._XYChart.xAxis().setDateScale2(this._StartTime, this._EndTime, _LabelList);
                this._XYChart.xAxis().setLabelFormat("{value|hh:nn:ss}");
                this._XYChart.xAxis().setLabelStyle("Arial", 8, 0, 20);
                
			}

			// The y axis follows the viewport, so zooming and panning vertically change the
			// visible value range.
			viewer.syncLinearAxisWithViewPort("y", this._XYChart.yAxis());
			
			this._XYChart.yAxis().setRounding(false, false);
			// Update the chart and display it in the viewer
			if (this.Dispatcher.CheckAccess())
			{
				// Update the chart and display it in the viewer. Must set NeedUpdateChart to true
				// as the chart is completely regenerated.
				viewer.Chart = this._XYChart;
			}
			else
			{
				// A chart built off the UI thread is handed to the viewer on the dispatcher.
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { viewer.Chart = this._XYChart; });
			}
		}

		/// <summary>
		/// Set the chart limit 
		/// </summary>
		/// <param name="chartLimit">string</param>
		private void SetChartLimit(string chartLimit)
		{
			if (!string.IsNullOrEmpty(chartLimit))
			{
				switch (chartLimit)
				{
					case "Fixed":
						float fixedUpper;
						float fixedLower;
						// A limit string that fails to parse leaves that limit at 0.
						float.TryParse((this.Definition as ChartControlDefinition).LowerLimit, out fixedLower);
						float.TryParse((this.Definition as ChartControlDefinition).UpperLimit, out fixedUpper);
						_YAxisLowerLimit = fixedLower;
						this._BottomFillAreaLimit = fixedLower;
						_YAxisUpperLimit = fixedUpper;
						this._TopFillAreaLimit = fixedUpper;
						this.SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);
						this._LimitInitialized = true;
						break;
					case "Device":
						// In device mode the limits are item names read from the variable
						// definition. Their values arrive later through the subscription.
						VariableDefinition variable = this.Controller.Device.GetVariableDefinition(this.DataItem.Name) as VariableDefinition;
						if (variable != null)
						{
							this._LowerLimitItemName = variable.LowerLimit;
							this._UpperLimitItemName = variable.UpperLimit;
							this._ChartAxisLimitSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), this.Controller.Device);
							_ChartAxisLimitSubscription.AddItem(new SOLRELIO.Data.Item(_LowerLimitItemName));
							_ChartAxisLimitSubscription.AddItem(new SOLRELIO.Data.Item(_UpperLimitItemName));
							// The limit items are polled on the slow interval but with high
							// priority.
							_ChartAxisLimitSubscription.PublishingInterval = (int)TimeInterval.Slow;
							_ChartAxisLimitSubscription.Priority = OperationPriority.High;
							this.Controller.Device.AddSubscription(this._ChartAxisLimitSubscription);
							UIDispatcher dispatcher = new UIDispatcher(this._ChartAxisLimitSubscription);
							dispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ChartAxisLimitSubscription_DeviceSubscriptionEvent);
							this._ChartAxisLimitSubscription.Subscribe();
							// If the variable is not found, _LimitInitialized stays false and no
							// limits are set.
							this._LimitInitialized = true;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Set the YAxis Limit
		/// </summary>
		/// <param name="lowerLimit">double</param>
		/// <param name="upperLimit">double</param>
		private void SetYAxisLimit(double lowerLimit, double upperLimit)
		{
			// NaN or infinity in the last sample would make the y range invalid, so 0 is used
			// instead.
			if (Double.IsNaN(_DataA) || Double.IsInfinity(_DataA))
			{
				_DataA = 0;
			}
			// The full y range is padded by 500 plus the size of the latest value. Example: limits
			// 0..100 with value 20 give a full range of -520..620.
			if (_DataA < 0 && lowerLimit < 0 || _DataA < 0 && upperLimit > 0)
			{
				chartViewer.setFullRange("y", lowerLimit + (_DataA - 500), upperLimit - (_DataA - 500));
			}
			else
			{
				chartViewer.setFullRange("y", lowerLimit - (_DataA + 500), upperLimit + (_DataA + 500));
			}

			// The viewport is then narrowed back to the limits. Viewport y runs from the top,
			// which is why both values are subtracted from 1.
			chartViewer.ViewPortTop = (1 - chartViewer.getViewPortAtValue("y", upperLimit));
			chartViewer.ViewPortHeight = (1 - chartViewer.getViewPortAtValue("y", lowerLimit)) - chartViewer.ViewPortTop;
			if (this.Dispatcher.CheckAccess())	
			{
				chartViewer.updateViewPort(true, false);
			}		
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { chartViewer.updateViewPort(true, false); });
			}
		}

		/// <summary>
		/// Shift all the previous data items by one in the X axis
		/// </summary>
		/// <param name="data">double []</param>
		/// <param name="newValue">double</param>
		private void ShiftData(double[] data, double newValue)
		{
			for (int i = 1; i < data.Length; ++i)
			{
				data[i - 1] = data[i];
			}

			//// Append the new value at the end
			data[data.Length - 1] = newValue;
		}

		/// <summary>
		/// Shift all the previous time stamps by one in the X axis
		/// </summary>
		/// <param name="data">DateTime []</param>
		/// <param name="date">DateTime</param>
		private void ShiftData(DateTime[] data, DateTime date)
		{
			for (int i = 1; i < data.Length; ++i)
			{
				data[i - 1] = data[i];
			}

			//// Append the new value at the end
			data[data.Length - 1] = date;
		}
		#endregion Private Methods

        protected override void Dispose(bool disposable) {
            if (disposable) {
                // The limit subscription is looked up by its generated name and removed from the
                // device.
                if (this.Controller != null && this._ChartAxisLimitSubscription != null) {
                    IDeviceDataSubscription subscription = this.Controller.Device.GetSubscription(this._ChartAxisLimitSubscription.Name);
                    if (subscription != null) {
                        this.Controller.Device.RemoveSubscription(subscription);
                    }
                }

                if (chartViewer != null) {
                    chartViewer.MouseUp -= new System.Windows.Forms.MouseEventHandler(OnMouseUp);
                    chartViewer.MouseMove -= new System.Windows.Forms.MouseEventHandler(chartViewer_MouseMove);
                    chartViewer.ViewPortChanged -= new WinViewPortEventHandler(this.OnViewPortChanged);
                    chartViewer.Chart = null;   
                    chartViewer.Dispose();
                }
                if (this._XYChart != null) {
                    this._XYChart = null;
                }

                if (handBtn != null) {
                    handBtn.CheckedChanged -= new System.EventHandler(this.OnHandBtnCheckedChanged);
                }

                if (zoomInBtn != null) {
                    zoomInBtn.CheckedChanged -= new System.EventHandler(this.OnZoomInBtnCheckedChanged);
                }

                if (zoomOutBtn != null) {
                    zoomOutBtn.CheckedChanged -= new System.EventHandler(this.OnZoomOutBtnCheckedChanged);
                }

                if (homeBtn != null) {
                    homeBtn.CheckedChanged -= new System.EventHandler(this.OnHomeBtnCheckedChanged);
                }

                // The timer is stopped and disposed before the reference is cleared.
                if (this._DataTimer != null) {
                    this._DataTimer.Tick -= new EventHandler(this.DataTimer_Tick);
                    this._DataTimer.Stop();
                    this._DataTimer.Dispose();
                    this._DataTimer = null;
                }

                if (this.WindowsFormHost1 != null) {
                    this.WindowsFormHost1.Dispose();
                    this.WindowsFormHost1 = null;
                }
            }

            base.Dispose(disposable);
        }

		#region Event Handler

		/// <summary>
		/// Update the chart if the axis scale has changed (Zoomed/Scrolled) or if new data is added.
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">WinViewPortEventArgs</param>
		private void OnViewPortChanged(object sender, WinViewPortEventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				// Index 0..10000 maps to viewport 0..1 by dividing by 10000. Example: with 300
				// samples stored the data ends at 0.03, so a 0.06-wide viewport is pulled back to
				// left 0, and the view never runs past the newest sample.
				if (chartViewer.ViewPortLeft + chartViewer.ViewPortWidth > _CurrentIndex / (double)(_SampleSize - 1))
				{
					chartViewer.ViewPortLeft = Math.Max(0, _CurrentIndex / (double)(_SampleSize - 1) - chartViewer.ViewPortWidth);
				}
				if (this._XYChart != null && this._XYChart.yAxis() != null)
				{
					// Fill limits are reset to the current axis bounds, so after a pan or zoom the
					// bands mark the view edges.
					this._BottomFillAreaLimit = this._XYChart.yAxis().getMinValue();
					this._TopFillAreaLimit = this._XYChart.yAxis().getMaxValue();
					// The chart is rebuilt only when the viewer reports that it needs a new chart.
					// Fill limits follow the current y axis either way.
					if (e.NeedUpdateChart)
					{
						this.DrawChart(this.chartViewer);
					}
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnViewPortChanged(sender, e); });
			}
		}

		/// <summary>
		/// The timer event handler.
		/// </summary>
		/// 
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void DataTimer_Tick(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				// With no value available, the tick does nothing and _NextDataTime keeps its old
				// value. The next successful tick backfills the missed seconds.
				if (this.DataItem == null || this.DataItem.DeviceValue == null)
				{
					return;
				}

				//Get the data from device polling
				if (this.Device.DeviceCommunicationStatus != CommunicationStatus.Offline)
				{
					ChartControlDefinition definition = this.Definition as ChartControlDefinition;
					if (definition == null)
					{
						return;
					}
					// Catch-up loop: each pass stores one sample and moves _NextDataTime one
					// interval forward. After a 3-second stall, three samples are stored, all with
					// the same current device value, so the timestamps stay evenly spaced.
					while (this._NextDataTime < DateTime.Now)
					{
						// Until 10001 samples are stored, new values are appended at
						// _CurrentIndex. After that the oldest sample is dropped and the value
						// goes into the last slot, so _CurrentIndex stays at _SampleSize.
						if (this._CurrentIndex < _SampleSize)
						{
							this._DataA = Convert.ToDouble(this.DataItem.DeviceValue);
							this._DataSeriesA[this._CurrentIndex] = this._DataA;
							this._Log.Debug("ChartControl :: Current value for " + this.DataItem.Definition.Name + " : " + this._DataA.ToString());

							this._TimeStamps[this._CurrentIndex] = this._NextDataTime;
							// Auto-scroll only when the right edge of the view sits on the
							// previous newest sample. If the user has panned back into history,
							// the view stays where it is.
							if ((this._CurrentIndex - 1) == Math.Ceiling(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft +
								chartViewer.ViewPortWidth)))
							{
								// The right edge moves to the new sample. Example: with index 600
								// and width 0.06, left becomes 600/10000 - 0.06 = 0.0.
								chartViewer.ViewPortLeft = (this._CurrentIndex) / (double)(_SampleSize - 1) - chartViewer.ViewPortWidth;
							}

							this._CurrentIndex++;
						}
						else
						{
							//// index == maxIndex, so need to shift the data up and add a new value at the end.
							this._DataA = Convert.ToDouble(this.DataItem.DeviceValue);
							// The value and timestamp arrays are shifted together, so the same
							// index in both always refers to the same sample.
							ShiftData(this._DataSeriesA, this._DataA);
							ShiftData(this._TimeStamps, this._NextDataTime);
						}

						// Time steps by the timer interval, not the wall clock, so samples stay
						// exactly 1000 ms apart even when ticks arrive late.
						this._NextDataTime = this._NextDataTime.AddMilliseconds(this._DataTimer.Interval);
					}
					
					if (this.Dispatcher.CheckAccess())
					{
						// The viewport update goes through OnViewPortChanged, which redraws the
						// chart.
						chartViewer.updateViewPort(true, false);
					}
					else
					{
						this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { chartViewer.updateViewPort(true, false); });
					}
				}
				else
				{
					// Release the stored data and reset the current index
					Array.Clear(_DataSeriesA, 0, _CurrentIndex);
					Array.Clear(_TimeStamps, 0, _CurrentIndex);
					_CurrentIndex = 0;
					this._NextDataTime = System.DateTime.Now;
					this._Log.Debug("ChartControl :: Device communication is aborted or Disconnected : Cleared all the data from arrayList and currentIndex set to 0");
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.DataTimer_Tick(sender, e); });
			}
		}

		/// <summary>
		/// On hand button change
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void OnHandBtnCheckedChanged(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (((System.Windows.Forms.RadioButton)sender).Checked == true)
				{
					chartViewer.MouseUsage = WinChartMouseUsage.ScrollOnDrag;
					chartViewer.ScrollCursor = System.Windows.Forms.Cursors.Hand;
					chartViewer.ZoomDirection = WinChartDirection.HorizontalVertical;
					chartViewer.ScrollDirection = WinChartDirection.HorizontalVertical;
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnHandBtnCheckedChanged(sender, e); });
			}
		}

		/// <summary>
		/// On zoom in button checked
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void OnZoomInBtnCheckedChanged(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (((System.Windows.Forms.RadioButton)sender).Checked == true)
				{
					chartViewer.MouseUsage = WinChartMouseUsage.ZoomIn;
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate
				{
					if (((System.Windows.Forms.RadioButton)sender).Checked == true)
					{
						chartViewer.MouseUsage = WinChartMouseUsage.ZoomIn;
					}
				});
			}
		}

		/// <summary>
		/// On zoom out button check changed
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void OnZoomOutBtnCheckedChanged(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (((System.Windows.Forms.RadioButton)sender).Checked == true)
				{
					chartViewer.MouseUsage = WinChartMouseUsage.ZoomOut;
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnZoomOutBtnCheckedChanged(sender, e); });
			}
		}

		/// <summary>
		/// On Home button check change
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void OnHomeBtnCheckedChanged(object sender, EventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (((System.Windows.Forms.RadioButton)sender).Checked == true)
				{
					chartViewer.MouseUsage = WinChartMouseUsage.Default;
					ChartControlDefinition definition = this.Definition as ChartControlDefinition;
					// This assumes a ChartControlDefinition. With any other definition the cast
					// gives null and this line throws.
					double initialTimeRange = definition.MinutesToShow * 60;
					chartViewer.ViewPortWidth = initialTimeRange / (_SampleSize - 1);
					// Home shows the last MinutesToShow window of the full 10001-sample range.
					chartViewer.ViewPortLeft = 1 - chartViewer.ViewPortWidth;
					// Get the start date and end date that are visible on the chart.
					int viewPortStartDate = (int)Math.Floor(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft));
					int viewPortEndDate = (int)Math.Ceiling(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft + chartViewer.ViewPortWidth));

					// Extract the part of the data array that are visible.
					int viewPortLength = viewPortEndDate - viewPortStartDate + 1;

					// Extract the part of the arrays that are visible.
					DateTime[] visibleTimeStamps = (DateTime[])Chart.arraySlice(this._TimeStamps, viewPortStartDate, viewPortLength);
					double[] viewPortDataSeriesA = (double[])Chart.arraySlice(this._DataSeriesA, viewPortStartDate, viewPortLength);
					this._StartTime = visibleTimeStamps[0];
					this._EndTime = visibleTimeStamps[0].AddMilliseconds(this._DataTimer.Interval * (Math.Max(1, visibleTimeStamps.Length - 1)));
					this._XYChart.xAxis().setDateScale2(this._StartTime, this._EndTime, _LabelList);
					this.SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnHomeBtnCheckedChanged(sender, e); });
			}
		}

		/// <summary>
		/// ChartAxisLimitSubscription_DeviceSubscriptionEvent
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="eventArgs">SubscriptionEvent</param>
		private void ChartAxisLimitSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
		{
			if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
			{
				return;
			}

			if (eventArgs.Response.ResultCollection.Contains(this._LowerLimitItemName) && eventArgs.Response.ResultCollection.Contains(this._UpperLimitItemName))
			{
				Object Lowervalue = eventArgs.Response.ResultCollection[_LowerLimitItemName].Value;
				Object UpperLimt = eventArgs.Response.ResultCollection[_UpperLimitItemName].Value;
				// The first event that has both limit values sets the axis once, even if a later
				// check below rejects those values.
				if (this._Status)
				{
					if (eventArgs.Response.ResultCollection[_UpperLimitItemName].Value != null)
					{
						if (eventArgs.Response.ResultCollection[_LowerLimitItemName].Value != null)
						{
							Double.TryParse(eventArgs.Response.ResultCollection[_LowerLimitItemName].Value.ToString(), out this._OldValueLowervalue);
							Double.TryParse(eventArgs.Response.ResultCollection[_UpperLimitItemName].Value.ToString(), out this._OldValueUpperLimt);
							this.SetYAxisLimit(_OldValueLowervalue, _OldValueUpperLimt);
							this._Status = false;
						}
					}
				}

				if (Lowervalue != null && UpperLimt != null)
				{
					float upperLimit;
					float lowerLimit;
					float.TryParse(Lowervalue.ToString(), out lowerLimit);
					float.TryParse(UpperLimt.ToString(), out upperLimit);

					this._Log.Info("DTMChartControl :: Subscription Event : Lower Limit value :" + lowerLimit.ToString());
					this._Log.Info("DTMChartControl :: Subscription Event : Upper Limit value :" + upperLimit.ToString());

					// Inverted, equal or infinite limits fall back to 0..100.
					if (System.Convert.ToDouble(Lowervalue) >= System.Convert.ToDouble(UpperLimt) || Double.IsInfinity(Convert.ToDouble(Lowervalue)) || Double.IsInfinity(Convert.ToDouble(UpperLimt)))
					{
						this._YAxisLowerLimit = 0.0;
						this._BottomFillAreaLimit = 0.0;
						this._YAxisUpperLimit = 100.0;
						this._TopFillAreaLimit = 100.0;
						// The axis is reset only when the limits change, so repeated events do not
						// keep resetting the user's zoom.
						if (_OldValueLowervalue != _YAxisLowerLimit || _OldValueUpperLimt != _YAxisUpperLimit)
						{
							this._OldValueLowervalue = this._YAxisLowerLimit;
							this._OldValueUpperLimt = this._YAxisUpperLimit;
							this.SetYAxisLimit(0.0, 100.0);
						}
					}
					else
					{
						this._YAxisLowerLimit = lowerLimit;
						this._BottomFillAreaLimit = lowerLimit;
						this._YAxisUpperLimit = upperLimit;
						this._TopFillAreaLimit = upperLimit;

						if (_OldValueLowervalue != _YAxisLowerLimit || _OldValueUpperLimt != _YAxisUpperLimit)
						{
							this.SetYAxisLimit(_YAxisLowerLimit, _YAxisUpperLimit);
							this._OldValueLowervalue = _YAxisLowerLimit;
							this._OldValueUpperLimt = _YAxisUpperLimit;
						}
					}
				}
			}
		}

		/// <summary>
		/// On mouse up
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">System.Windows.Forms.MouseEventArgs</param>
		private void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (this._XYChart == null || _ViewPortDataSeriesA == null || _ViewPortTimeStamps == null)
				{
					return;
				}
				this._BottomFillAreaLimit = this._XYChart.yAxis().getMinValue();
				this._TopFillAreaLimit = this._XYChart.yAxis().getMaxValue();
				if (this._XYChart != null)
				{
					// Convert Back Color when empty
					ChartItemDefinition definition = this.Definition as ChartItemDefinition;
					if (definition == null)
					{
						return;
					}
					int backColor = -1;
					if (!string.IsNullOrEmpty(definition.BackColor))
					{
						backColor = int.Parse(definition.BackColor, System.Globalization.NumberStyles.HexNumber);
					}
					// Fill layers are added to the chart that is already shown, using the new axis
					// bounds.
					this._BottomFill = this._XYChart.addAreaLayer(this._ViewPortDataSeriesA, this._XYChart.yZoneColor(_BottomFillAreaLimit, backColor, Chart.Transparent));
					this._BottomFill.setXData(this._ViewPortTimeStamps);
					this._BottomFill.setBorderColor(Chart.Transparent);

					this._TopFill = this._XYChart.addAreaLayer(this._ViewPortDataSeriesA, _XYChart.yZoneColor(_TopFillAreaLimit, Chart.Transparent, backColor));
					this._TopFill.setXData(this._ViewPortTimeStamps);
					this._TopFill.setBorderColor(Chart.Transparent);
				   this._XYChart.yAxis().setRounding(false, false);
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnMouseUp(sender, e); });
			}
		}

		/// <summary>
		/// OnDataContextChanged
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">DependencyPropertyChangedEventArgs</param>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				// On a data context change, sampling stops and history is cleared. OnLoaded starts
				// it again.
				if (this._IsInitialized)
				{
					if (_DataTimer != null)
					{
						this._DataTimer.Tick -= new EventHandler(this.DataTimer_Tick);
						this._DataTimer.Stop();
						this._DataTimer.Enabled = false;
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
					this._IsInitialized = false;
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnDataContextChanged(sender, e); });
			}
		}

		/// <summary>
		/// OnLoaded
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">RoutedEventArgs</param>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (!this._IsInitialized)
				{
					if (this._DataTimer != null)
					{
						// The handler is added again only after OnDataContextChanged removed it,
						// guarded by _IsInitialized, so it is never attached twice.
						this._DataTimer.Tick += new EventHandler(this.DataTimer_Tick);
						this._NextDataTime = System.DateTime.Now;
						this._DataTimer.Start();
						this._DataTimer.Enabled = true;
					}
					this._IsInitialized = true;
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.OnLoaded(sender, e); });
			}
		}

		/// <summary>
		/// SystemEvents_TimeChanged
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void SystemEvents_TimeChanged(Object sender, EventArgs e)
		{
			// After a system clock change, sampling restarts from now. Otherwise the catch-up loop
			// could fill a forward jump with many samples.
			this._DataTimer.Stop();
			Array.Clear(_DataSeriesA, 0, _CurrentIndex);
			Array.Clear(_TimeStamps, 0, _CurrentIndex);
			_CurrentIndex = 0;

			//clear the last Date time instance if the machine time changed
			System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
			TimeZoneInfo.ClearCachedData();
			this._NextDataTime = System.DateTime.Now;
			this._DataTimer.Start();
		}

		/// <summary>
		/// chartViewer_MouseMove
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">System.Windows.Forms.MouseEventArgs</param>
		private void chartViewer_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Dispatcher.CheckAccess())
			{
				if (this._XYChart != null && this._XYChart.yAxis() != null)
				{
					this._BottomFillAreaLimit = this._XYChart.yAxis().getMinValue();
					this._TopFillAreaLimit = this._XYChart.yAxis().getMaxValue();
					// Every mouse move rebuilds the whole chart, so fills and labels follow a drag
					// at once.
					this.DrawChart(chartViewer);
				}
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { this.chartViewer_MouseMove(sender, e); });
			}
		}
		#endregion Event Handler
	}
}
