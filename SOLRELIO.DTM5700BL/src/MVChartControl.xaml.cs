/*
 * Shows left and right pickoff stiffness values against run numbers as a ChartDirector line chart,
 * drawn in a Windows Forms chart viewer hosted inside a WPF data control. Initialize sets up the
 * title and toolbar, then InitChartViewer does two things: it subscribes to a stiffness limit
 * setpoint that sets the Y range, and it subscribes to up to 20 logged slots of run number, LPO
 * and RPO data, plus the index of the newest slot. Each data update rebuilds runCounter,
 * dataSeriesA and dataSeriesB in ring order and asks the viewer for a viewport update, whose
 * ViewPortChanged handler redraws through drawChart. Toolbar radio buttons switch the viewer's
 * mouse mode, and Dispose removes the subscriptions and detaches handlers.
 */
namespace SOLRELIO.DTM5700BL
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using ChartDirector;
    using SOLRELIO.DTM;
    using System.Timers;
    using System.Windows.Forms;
    using System.IO;


    public partial class MVChartControl : Controls.DataControl
    {
        #region Private Variables

        /// <summary>
        /// Run numbers for the X axis, one per slot read, replaced on every data update and sliced
        /// by the visible viewport in drawChart.
        /// </summary>
        double[] runCounter;
        /// <summary>
        /// Left pickoff (LPO) values, index-aligned with runCounter.
        /// </summary>
        double[] dataSeriesA;
        /// <summary>
        /// Right pickoff (RPO) values, index-aligned with runCounter.
        /// </summary>
        double[] dataSeriesB;
        /// <summary>
        /// Slices of the three full arrays covering the visible viewport, rebuilt on every
        /// drawChart call; MouseUp returns early while they are null.
        /// </summary>
        public double[] viewPortRunCounter;
        double[] viewPortDataSeriesA;
        double[] viewPortDataSeriesB;
        /// <summary>
        /// Number of entries filled by the last data update, so it ends equal to sampleSize; it is
        /// zero before any data, which pins the viewport left edge to 0 and keeps drawChart from
        /// setting an X scale.
        /// </summary>
        int runCounterIndex;
        int LPOIndex;
        int RPOIndex;
        /// <summary>
        /// Number of slots to read. It starts at 20, so InitChartViewer divides by 19; each update
        /// then sets it to LastRunNumber when that is 20 or less, otherwise back to 20.
        /// </summary>
        int sampleSize = 20;
        /// <summary>
        /// X axis bounds handed to setLinearScale in drawChart and to setDateScale2 by the home
        /// button.
        /// </summary>
        double startCounter;
        double endCounter;
        /// <summary>
        /// One label per slot; drawChart and the home button both pass this same array to the X
        /// axis.
        /// </summary>
        private string[] _LabelList = new string[20];

        /// <summary>
        /// Data series for chart.
        /// The data for the chart.
        /// </summary>
        private DeviceDataIntervalSubscription _ChartDataRateRunNumberSubscription = null;
        private DeviceDataIntervalSubscription _ChartDataRateLPOSubscription = null;
        private DeviceDataIntervalSubscription _ChartDataRateRPOSubscription = null;
        /// <summary>
        /// Subscription for the stiffness limit setpoint that drives SetYAxisLimit.
        /// </summary>
        private DeviceDataIntervalSubscription _ChartYAxisLimitSubscription = null;

        /// <summary>
        /// Last chart built by drawChart; it stays null until the first draw, and the home button
        /// reuses it rather than building a new one.
        /// </summary>
        ChartDirector.XYChart xyChart;
        /// <summary>
        /// Slot index of the newest run from the last update.
        /// </summary>
        private int _LastRunNumberIndex = 0;
        /// <summary>
        /// Y axis bounds copied from the current chart after each viewport change and mouse up.
        /// </summary>
        double bottomFillAreaLimit = 0;
        double topFillAreaLimit = 0;
        GraphControlDefinition chartDefinition;
        int startIndex;
        int endIndex;
        int noOfPoints;
        /// <summary>
        /// Newest run number reported by the device; it keeps its previous value when an update
        /// lacks that slot.
        /// </summary>
        int LastRunNumber = 0;
        private string _ItemName = string.Empty;
        /// <summary>
        /// Dispatcher that delivers run data subscription results to
        /// RunNumberdataItem_PropertyChanged.
        /// </summary>
        private UIDispatcher _Dispather = null;
        /// <summary>
        /// Message label shown before the first chart is drawn; drawChart hides it.
        /// </summary>
        private StaticTextBlock _TextControl = null;
        /// <summary>
        /// Set once SetChartLimit has created its subscription, so a repeated InitChartViewer does
        /// not subscribe again.
        /// </summary>
        private Boolean _LimitInitialized;
        /// <summary>
        /// Last parsed limit setpoint; a failed parse leaves 0 here.
        /// </summary>
        private double _LimitValue;
        /// <summary>
        /// Dispatcher that delivers limit setpoint results to uiDispatcher_DeviceSubscriptionEvent.
        /// </summary>
        private UIDispatcher _UIDispatcher = null;

        #endregion Private Variables

        #region Private Methods

        public MVChartControl()
        {          
            InitializeComponent();
            // The license is registered in the constructor, before any chart object is created.
            ChartDirector.Chart.setLicenseCode("CHARTDIRECTOR-LICENSE-CODE");
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Without a data item or a graph definition, the control stays unconfigured and no
            // subscription is made.
            if (DataItem == null)
            {
                return;
            }

            chartDefinition = Definition as GraphControlDefinition;

            if (chartDefinition == null)
            {
                return;
            }

            // Binds the definition's data item and its unit before the toolbar and title are set
            // up.
            SetDataItem(Definition.DataItem);
            SetUnitDataItem(DataItem.Definition.Unit);           
            LoadToolbarIcons();
            Title.Text = Controller.ResourceProvider.GetString(@"res_LeftandRightPickoffstiffness");
            Title.Font = new System.Drawing.Font("Arial Bold",10, System.Drawing.FontStyle.Bold);
            _TextControl = Controller.GetControl("LabelMessage") as StaticTextBlock;

            // Without the message label the method returns before InitChartViewer, so neither
            // subscription is created and no chart is ever drawn.
            if(_TextControl==null)
                return;
            _TextControl.Text = Controller.ResourceProvider.GetString(@"MessageText");
            InitChartViewer(chartViewer);

        }

        /// <summary>
        /// Loads the four toolbar button images from the device package and gives each button a
        /// localized tooltip; the images are disposed again in Dispose.
        /// </summary>
        private void LoadToolbarIcons()
        {
            System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();
            toolTip1.ShowAlways = true;

            // Each image is read from a stream that GetImageStream opens by file name in the
            // device package.
            handBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Hand.png"));
            zoomInBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomIn.png"));
            zoomOutBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomOut.png"));
            homeBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Home.jpg"));

            toolTip1.SetToolTip(this.handBtn, Device.ResourceProvider.GetString("res_HandPan"));
            toolTip1.SetToolTip(this.zoomInBtn, Device.ResourceProvider.GetString("res_ZoomIn"));
            toolTip1.SetToolTip(this.zoomOutBtn, Device.ResourceProvider.GetString("res_ZoomOut"));
            toolTip1.SetToolTip(this.homeBtn, Device.ResourceProvider.GetString("res_Home"));
        }

        private Stream GetImageStream(string ImageResource)
        {
            return Device.Package.GetFileStream(ImageResource);
        }

        private void InitChartViewer(ChartDirector.WinChartViewer viewer)
        {
            chartDefinition = this.Definition as GraphControlDefinition;

            if (chartDefinition == null)
            {
                return;
            }

            // The limit subscription is made once per instance, even if InitChartViewer runs
            // again.
            if (!_LimitInitialized)
            {
                SetChartLimit();
            }

            // The X full range is 0..30, so a viewport fraction f maps to index 30*f in drawChart
            // and the home button.
            viewer.setFullRange("x", 0, 30);
            double viewPortWidthInSecond = chartDefinition.MinutesToShow * 60;
            // The width is the configured minutes in seconds divided by sampleSize - 1, which is
            // 19 at this point because no data has arrived yet.
            viewer.ViewPortWidth = viewPortWidthInSecond / (sampleSize - 1);
            viewer.ViewPortLeft = 0;
            viewer.ZoomInWidthLimit = 2;
            // Selects the hand button so panning is the starting tool.
            handBtn.Checked = true;

            // Build the data points to plot when the chart is configured to do auto subscribe.
            BuildDataPoints(chartDefinition);

        }

        /// <summary>
        /// Rebuilds the whole chart from scratch for the current viewport. It slices the data
        /// arrays, adds one line layer per pickoff series, labels the X axis from the slice and
        /// syncs the Y axis with the viewer, then shows the chart in place of the message label.
        /// </summary>
        private void drawChart(ChartDirector.WinChartViewer viewer)
        {          
            // Safety check
            if (runCounter == null)
                return;

            // For example, ViewPortLeft 0.5 and ViewPortWidth 0.25 give startIndex 15 and endIndex
            // ceil(22.5) = 23, so noOfPoints is 9.
            startIndex = (int)Math.Floor(viewer.getValueAtViewPort("x", viewer.ViewPortLeft));
            endIndex = (int)Math.Ceiling(viewer.getValueAtViewPort("x", viewer.ViewPortLeft + viewer.ViewPortWidth));
            noOfPoints = endIndex - startIndex + 1;
            viewPortRunCounter = (double[])ChartDirector.Chart.arraySlice(runCounter, startIndex, noOfPoints);
            viewPortDataSeriesA = (double[])ChartDirector.Chart.arraySlice(dataSeriesA, startIndex, noOfPoints);
            viewPortDataSeriesB = (double[])ChartDirector.Chart.arraySlice(dataSeriesB, startIndex, noOfPoints);

            chartDefinition = this.Definition as GraphControlDefinition;

            if (chartDefinition == null)
            {
                return;
            }

            // 625x310 light grey chart; the plot area leaves margins for the legend at the top and
            // the axis titles.
            xyChart = new XYChart(625, 310, 0xf4f4f4, 0, 1);
            xyChart.setPlotArea(70, 35, xyChart.getWidth() - 80, xyChart.getHeight() - 90, 0xffffff, -1, -1, 0xcccccc, ChartDirector.Chart.Transparent);
            xyChart.setClipping(3);

           
            // The legend sits above the plot area, and both series are listed in it.
            LegendBox legend = xyChart.addLegend(55, 5, false, "Arial Bold", 8);
            legend.setBackground(ChartDirector.Chart.Transparent);
            legend.setRoundedCorners();

            LineLayer layer1 = xyChart.addLineLayer2();
            layer1.setLineWidth(2);
            layer1.setXData(viewPortRunCounter);
            // The left pickoff series is drawn in red against the visible run numbers.
            layer1.addDataSet(viewPortDataSeriesA, 0xff0000, "Left Pickoff Stiffness Percent <*bgColor=FFCCCC*>");
            
            xyChart.yAxis().setTitle(Controller.ResourceProvider.GetString(@"res_Uncertainty"),"Arial Bold",10);
            xyChart.xAxis().setTitle(Controller.ResourceProvider.GetString(@"res_MVRunCounter"), "Arial Bold", 10);
            xyChart.xAxis().setTickDensity(45, -1);
                      
           LineLayer layer2 = xyChart.addLineLayer2();
            layer2.setLineWidth(2);
            layer2.setXData(viewPortRunCounter);
            // The right pickoff series is drawn in blue and shares the same X data as layer1.
            layer2.addDataSet(viewPortDataSeriesB, 0xff,"Right Pickoff Stiffness Percent <*bgColor=FFCCCC*>");
            
            
            // With an empty slice, startCounter keeps its value from the previous draw.
            if(viewPortRunCounter.Length > 0)            
            startCounter = viewPortRunCounter[0];
            
            // The axis end is at least 20; for example, LastRunNumber 47 gives endCounter 47, and
            // 12 gives 20.
            if (LastRunNumber > 20)
                endCounter = LastRunNumber;
            else
                endCounter = 20;

            // Slots at or past LastRunNumber or past the end of the slice are labelled "0". The
            // others read viewPortRunCounter[i].
            for (int i = 0; i < _LabelList.Length; i++)
            {
                if (LastRunNumber <= i || i >= viewPortRunCounter.Length)
                {
                    _LabelList[i] = "0";
                }
                else
                {
                    _LabelList[i] = viewPortRunCounter[i].ToString();
                }
            }
            // The X scale and labels are only applied once a data update has filled the arrays.
            if (runCounterIndex > 0)
            {
                xyChart.xAxis().setLinearScale(startCounter, endCounter, _LabelList);
                xyChart.xAxis().setLabelStyle("Arial",8,0x000000,20);
            }

            // The Y axis follows the viewer's Y viewport, which SetYAxisLimit positions around the
            // limit.
            viewer.syncLinearAxisWithViewPort("y", xyChart.yAxis());

            //remove label values on the y-axis.
            xyChart.yAxis().setRounding(false, false);
            // Assigning the chart to the viewer is what makes it display.
            viewer.Chart = xyChart;

          
          
           // drawChart can be reached from subscription and viewer events, so the WPF visibility
           // changes are marshalled to the control's dispatcher when called off its thread.
           if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    _TextControl.Visibility = Visibility.Hidden;
                    WindowsFormHost1.Visibility = Visibility.Visible;
                });
            }
           else
           {
               _TextControl.Visibility = Visibility.Hidden;
               WindowsFormHost1.Visibility = Visibility.Visible;
           }
        }

        /// <summary>
        /// Set the  Y Axis Limits
        /// </summary>
        private void SetYAxisLimit(double limitValue)
        {
            // The limit is scaled by 100 into a symmetric range; for example, 0.05 gives -5..5,
            // and a limit of zero falls back to -4..4.
            double minY;
            double maxY = 0;

            if ((limitValue * 100) == 0)
            {
                minY = -4;
                maxY = 4;
            }
            else
            {                
                maxY = limitValue * 100;
                minY = -(maxY);
            }                 

            // The full range pads 100 beyond each side so zooming out can reveal more; for
            // example, a ±5 view sits inside a full range of -105..105.
            chartViewer.setFullRange("y", minY - 100, maxY + 100);
            // Top and height are derived from the value-to-fraction mapping so that the initial Y
            // view spans exactly minY..maxY.
            chartViewer.ViewPortTop = 1 - chartViewer.getViewPortAtValue("y", maxY);
            chartViewer.ViewPortHeight = 1 - chartViewer.getViewPortAtValue("y", minY) - chartViewer.ViewPortTop;          
        }

        protected void SetChartLimit()
        {
            // Each subscription gets a new GUID name, and Dispose later finds it on the device by
            // that name.
            _ChartYAxisLimitSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), this.Controller.Device);
            if (_ChartYAxisLimitSubscription != null)
            {
                _ChartYAxisLimitSubscription.AddItem(new Item("StiffnessLimitSetpoint"));
                _ChartYAxisLimitSubscription.PublishingInterval = 6;
                _ChartYAxisLimitSubscription.Priority = 1;
                Controller.Device.AddSubscription(_ChartYAxisLimitSubscription);

                // Results arrive through a UIDispatcher wrapping the subscription, and its event
                // feeds the Y axis limit.
                _UIDispatcher = new UIDispatcher(_ChartYAxisLimitSubscription);
                if (_UIDispatcher != null)
                {
                    _UIDispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(uiDispatcher_DeviceSubscriptionEvent);
                }

                _ChartYAxisLimitSubscription.Subscribe();
                // The flag is set only after Subscribe, inside the branch that built the
                // subscription.
                _LimitInitialized = true;
            }
        }
      
        /// <summary>
        /// When disposing, removes both device subscriptions, detaches the viewer, dispatcher and
        /// button handlers, and frees the toolbar images. Each step checks for null, so disposal
        /// also works after an Initialize that returned early.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this.Controller != null && this.Controller.Device != null)
                {
                    if (_ChartDataRateRunNumberSubscription != null)
                    {
                        // A subscription is removed from the device and unsubscribed only if the
                        // device still holds one under the same name.
                        IDeviceDataSubscription subscriberDataSub = this.Controller.Device.GetSubscription(_ChartDataRateRunNumberSubscription.Name);
                        if (this.Controller != null && this.Controller.Device != null && subscriberDataSub != null)
                        {
                            this.Controller.Device.RemoveSubscription(subscriberDataSub);
                            _ChartDataRateRunNumberSubscription.Unsubscribe();
                        }
                    }

                    if (_ChartYAxisLimitSubscription != null)
                    {
                        IDeviceDataSubscription subscriberDataSub = this.Controller.Device.GetSubscription(_ChartYAxisLimitSubscription.Name);
                        if (this.Controller != null && this.Controller.Device != null && subscriberDataSub != null)
                        {
                            this.Controller.Device.RemoveSubscription(subscriberDataSub);
                            _ChartYAxisLimitSubscription.Unsubscribe();
                        }
                    }
                }

                // The viewer's handlers are detached before it is disposed and its chart cleared.
                if (chartViewer != null)
                {
                    chartViewer.MouseUp -= new System.Windows.Forms.MouseEventHandler(chartViewer_MouseUp);
                    chartViewer.ViewPortChanged -= new WinViewPortEventHandler(chartViewer_ViewPortChanged);
                    chartViewer.Dispose();
                    chartViewer.Chart = null;
                }

                if (xyChart != null)
                {
                    xyChart = null;
                }

                if (_Dispather != null)
                {
                    _Dispather.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(RunNumberdataItem_PropertyChanged);
                }

                if (_UIDispatcher != null)
                {
                    _UIDispatcher.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(uiDispatcher_DeviceSubscriptionEvent);
                }

                // Each button's CheckedChanged handler is detached only when that button still has
                // an image, together with disposing that image.
                if (handBtn != null)
                {
                    if(handBtn.BackgroundImage != null)
                    {
                        handBtn.CheckedChanged -= new System.EventHandler(this.handBtn_CheckedChanged);
                        handBtn.BackgroundImage.Dispose();
                        handBtn.BackgroundImage = null;
                    }
                }

                if (zoomInBtn != null)
                {
                    if (zoomInBtn.BackgroundImage != null)
                    {
                        zoomInBtn.CheckedChanged -= new System.EventHandler(this.zoomInBtn_CheckedChanged);
                        zoomInBtn.BackgroundImage.Dispose();
                        zoomInBtn.BackgroundImage = null;
                    }
                }

                if (zoomOutBtn != null)
                {
                    if (zoomOutBtn.BackgroundImage != null)
                    {
                        zoomOutBtn.CheckedChanged -= new System.EventHandler(this.zoomOutBtn_CheckedChanged);
                        zoomOutBtn.BackgroundImage.Dispose();
                        zoomOutBtn.BackgroundImage = null;
                    }
                }

                if (homeBtn != null)
                {
                    if (homeBtn.BackgroundImage != null)
                    {
                        homeBtn.CheckedChanged -= new System.EventHandler(this.homeBtn_CheckedChanged);
                        homeBtn.BackgroundImage.Dispose();
                        homeBtn.BackgroundImage = null;

                    }
                }

                // The form host is disposed last and the field cleared.
                if (WindowsFormHost1 != null)
               {
                    WindowsFormHost1.Dispose();
                    WindowsFormHost1 = null;
                }
            }
            // The base class disposes its own resources after this control's cleanup.
            base.Dispose(disposable);
        }

        /// <summary>
        /// Builds the list of data points to display on the chart based on the chart configuration.
        /// </summary>
        /// <param name="graphControlDefinition">The chart definition.</param>
        private void BuildDataPoints(GraphControlDefinition graphControlDefinition)
        {
            // Every child is cast to ChartItemDefinition, so a child of another type throws an
            // InvalidCastException. Only the child named RunNumberData creates a subscription.
            foreach (IConfigurationElement aPointDefinition in graphControlDefinition.Children)
            {
                ChartItemDefinition runNumberData = (ChartItemDefinition)aPointDefinition;

                if (runNumberData.Name.Equals("RunNumberData"))
                {
                    // The run data subscription has its own GUID name and its own dispatcher,
                    // created before any items are added.
                    _ChartDataRateRunNumberSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), this.Controller.Device);
                    _Dispather = new UIDispatcher(_ChartDataRateRunNumberSubscription);
                    // The newest slot index is subscribed first; the update handler uses it to
                    // find where the ring of slots begins.
                    _ChartDataRateRunNumberSubscription.AddItem(new Item("LastMVRunIndexNumber"));

                    int subscriptionCounter = 0;

                    foreach (var item in runNumberData.Children)
                    {
                        DataPointDefinition bindableDataItem = (DataPointDefinition)item;
                        // Each child that resolves to a bindable data item adds the three items
                        // for the next slot. The counter stops at slot 19, so children beyond 20
                        // add nothing.
                        if (Controller.GetOrCreateBindableDataItem(bindableDataItem.Name) != null)
                        {
                            // Subscribe to the Run Number ,X-axis of the chart.
                            if (subscriptionCounter <= 19)
                            {
                                _ChartDataRateRunNumberSubscription.AddItem(new Item("FCFVDatalog_RunNumber_Bit" + subscriptionCounter));

                                // Subscribe to the LPO  Normalized Data ,Y-axis of the chart.
                                _ChartDataRateRunNumberSubscription.AddItem(new Item("FCFVDatalog_LPONormalizedData_Bit" + subscriptionCounter));

                                // Subscribe to the RPO Normalized Data ,Y-axis of the chart.
                                _ChartDataRateRunNumberSubscription.AddItem(new Item("FCFVDatalog_RPONormalizedData_Bit" + subscriptionCounter));
                                subscriptionCounter++;
                            }
                        }
                    }
                    // The handler is wired, the subscription is marked UpdatedOnce and registered
                    // with the device, and only then is Subscribe called.
                    _Dispather.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(RunNumberdataItem_PropertyChanged);
                   _ChartDataRateRunNumberSubscription.UpdatedOnce = true;
                    Controller.Device.AddSubscription(_ChartDataRateRunNumberSubscription);
                    _ChartDataRateRunNumberSubscription.Subscribe();
                }
            }
        }
        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Reacts to limit setpoint results by re-positioning the Y range.
        /// </summary>
        void uiDispatcher_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if ((eventArgs == null) || (eventArgs.Response == null) || (eventArgs.Response.ResultCollection == null))
            {
                return;
            }

            if ((eventArgs.Response.ResultCollection.Contains("StiffnessLimitSetpoint")) && (eventArgs.Response.ResultCollection["StiffnessLimitSetpoint"].Value != null))
            {
                // A value that does not parse leaves _LimitValue at 0, which SetYAxisLimit turns
                // into a -4..4 range.
                double.TryParse(eventArgs.Response.ResultCollection["StiffnessLimitSetpoint"].Value.ToString(), out _LimitValue);

                SetYAxisLimit(_LimitValue);
            }
        }

        /// <summary>
        /// Clamps the viewport so its right edge stays within runCounterIndex / (sampleSize - 1),
        /// refreshes the stored Y bounds, and redraws when the viewer asks for it.
        /// </summary>
        private void chartViewer_ViewPortChanged(object sender, ChartDirector.WinViewPortEventArgs e)
        {
            // Zoom In limit
            if (chartViewer.ViewPortLeft + chartViewer.ViewPortWidth >
                (double)this.runCounterIndex / (sampleSize - 1))
            {
                // Before any data runCounterIndex is 0, so the left edge is pinned to 0. After an
                // update with 20 samples the limit is 20/19 ≈ 1.053.
                chartViewer.ViewPortLeft = Math.Max(0.0, (double)this.runCounterIndex/ (sampleSize - 1) -
                     chartViewer.ViewPortWidth);

            }

            if (xyChart != null)
            {
                bottomFillAreaLimit = xyChart.yAxis().getMinValue();
                topFillAreaLimit = xyChart.yAxis().getMaxValue();
            }

            // The redraw happens only when the viewer signals that the chart needs updating.
            if (e.NeedUpdateChart)
            {
                drawChart(chartViewer);
            }
            chartDefinition = this.Definition as GraphControlDefinition;
        }

        /// <summary>
        /// Pan mode: dragging scrolls the chart in both directions, with a hand cursor.
        /// </summary>
        private void handBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked == true)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.ScrollOnDrag;
                chartViewer.ScrollCursor = System.Windows.Forms.Cursors.Hand;
                chartViewer.ZoomDirection = ChartDirector.WinChartDirection.HorizontalVertical;
                chartViewer.ScrollDirection = ChartDirector.WinChartDirection.HorizontalVertical;
            }
        }

        /// <summary>
        /// Sets the viewer to zoom in on click, then refreshes it.
        /// </summary>
        private void zoomInBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked == true)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.ZoomIn;
                chartViewer.Refresh();
            }
        }

        /// <summary>
        /// Sets the viewer to zoom out on click, then refreshes it.
        /// </summary>
        private void zoomOutBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((System.Windows.Forms.RadioButton)sender).Checked == true)
            {
                chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.ZoomOut;
                chartViewer.Refresh();
            }
        }

        /// <summary>
        /// Resets the viewer to the default width, aligned with the right end of the range, and
        /// rescales the X axis of the existing chart without rebuilding it.
        /// </summary>
        private void homeBtn_CheckedChanged(object sender, System.EventArgs e)
        {           
            if (((System.Windows.Forms.RadioButton)sender).Checked == true)
            {
                                        chartViewer.MouseUsage = ChartDirector.WinChartMouseUsage.Default;

                double viewPortWidthInSecond = (this.Definition as GraphControlDefinition).MinutesToShow * 60;
                chartViewer.ViewPortWidth = viewPortWidthInSecond / (sampleSize - 1);
                // Aligning the right edge with 1 shows the newest samples; for example, width 0.5
                // gives left 0.5, so indices 15..30 are sliced.
                chartViewer.ViewPortLeft = 1 - chartViewer.ViewPortWidth;

                                int startIndex = (int)Math.Floor(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft));
                int endIndex = (int)Math.Ceiling(chartViewer.getValueAtViewPort("x", chartViewer.ViewPortLeft + chartViewer.ViewPortWidth));
                int noOfPoints = endIndex - startIndex + 1;
                 // Before any data arrives, runCounter is null and an empty slice is used, which
                 // leaves startCounter and endCounter unchanged.
                 double[] homeRunCounter = runCounter == null ? new double[0] : (double[])ChartDirector.Chart.arraySlice(runCounter, startIndex, noOfPoints);
                if (homeRunCounter.Length > 0)
                {
                    startCounter = homeRunCounter[0];
                    // Uses the last value of the slice when it holds fewer than sampleSize values.
                    endCounter = homeRunCounter[Math.Min(sampleSize, homeRunCounter.Length) - 1];
                }

                // The home button can be pressed before drawChart has ever built a chart, in which
                // case this path only logs and returns.
                if (xyChart == null)
                {
                    _Log.Error("MVChartControl :: homeBtn_CheckedChanged : xyChart is Null");
                    return;
                }
                // The existing chart's X axis is rescaled with the shared label list, then the
                // viewer is refreshed.
                xyChart.xAxis().setDateScale2(startCounter, endCounter, _LabelList);
                chartViewer.Refresh();
                }
            }         

        /// <summary>
        /// Handles the MouseUp event of the chartViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void chartViewer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Records the current Y axis bounds after a mouse action, but only once a chart and
            // viewport slices exist.
            if ((xyChart == null) ||( viewPortDataSeriesA == null) ||( viewPortRunCounter== null))
            {
                return;
            }

            if (xyChart != null)
            {
                bottomFillAreaLimit = xyChart.yAxis().getMinValue();
                topFillAreaLimit = xyChart.yAxis().getMaxValue();
            }                  

          }

         
        #endregion Event Handlers

        /// <summary>
        ///  Fill the Chart 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void RunNumberdataItem_PropertyChanged(object sender, SubscriptionEvent eventArgs)
        {
            // Rebuilds the full data arrays from one subscription result and triggers a redraw; a
            // result without a collection is ignored.
            if ((eventArgs != null) && (eventArgs.Response != null) && (eventArgs.Response.ResultCollection != null))
            {
                // If the result lacks the newest slot index, slot 0 is taken as the newest.
                int lastRunIndex = 0;

                if ((eventArgs.Response.ResultCollection.Contains("LastMVRunIndexNumber")) && (eventArgs.Response.ResultCollection["LastMVRunIndexNumber"].Value != null))
                {
                    lastRunIndex = Convert.ToInt32(eventArgs.Response.ResultCollection["LastMVRunIndexNumber"].Value);
                }

                // The newest run number is read from the slot the device reports as newest.
                if ((eventArgs.Response.ResultCollection.Contains("FCFVDatalog_RunNumber_Bit" + lastRunIndex)) && (eventArgs.Response.ResultCollection["FCFVDatalog_RunNumber_Bit" + lastRunIndex].Value != null))
                {
                    LastRunNumber = Convert.ToInt32(eventArgs.Response.ResultCollection["FCFVDatalog_RunNumber_Bit" + lastRunIndex].Value);
                }
                _LastRunNumberIndex = lastRunIndex;
                // While 20 or fewer runs exist, slots 0..LastRunNumber-1 are read in order,
                // because lastRunIndex becomes -1 and is incremented before each read. Otherwise
                // all 20 slots are read, starting just after the newest slot.
                if (LastRunNumber <= 20)
                {
                    lastRunIndex = -1;
                    sampleSize = LastRunNumber;
                }
                else
                {
                    sampleSize = 20;
                }

                // The arrays are replaced, not resized; with LastRunNumber 0 they are empty.
                runCounter = new double[sampleSize];
                dataSeriesA = new double[sampleSize];
                dataSeriesB = new double[sampleSize];
                runCounterIndex = 0;

                for (int id = 0; id < sampleSize; id++)
                {
                    // Ring trace: with newest slot 5 and LastRunNumber 47, reads go through slots
                    // 6..19 and then 0..5, so index 19 holds the newest run.
                    lastRunIndex++;

                    if (lastRunIndex > 19)
                    {
                        lastRunIndex = 0;
                    }

                    string dataBindingName = string.Format("{0}{1}", "FCFVDatalog_RunNumber_Bit", lastRunIndex);

                    // A run number slot that is missing or null leaves 0 at that index.
                    if ((eventArgs.Response.ResultCollection.Contains(dataBindingName)) && (eventArgs.Response.ResultCollection[dataBindingName].Value != null))
                    {
                        runCounter[id] = Convert.ToDouble(eventArgs.Response.ResultCollection[dataBindingName].Value);
                    }

                    dataBindingName = string.Format("{0}{1}", "FCFVDatalog_LPONormalizedData_Bit", lastRunIndex);

                    if (eventArgs.Response.ResultCollection.Contains(dataBindingName))
                    {
                        dataSeriesA[id] = Convert.ToDouble(eventArgs.Response.ResultCollection[dataBindingName].Value);
                    }

                    dataBindingName = string.Format("{0}{1}", "FCFVDatalog_RPONormalizedData_Bit", lastRunIndex);
                    if (eventArgs.Response.ResultCollection.Contains(dataBindingName))
                    {
                        dataSeriesB[id] = Convert.ToDouble(eventArgs.Response.ResultCollection[dataBindingName].Value);
                    }
                    // Counts each slot read; this is the count that chartViewer_ViewPortChanged
                    // uses to bound the viewport.
                    runCounterIndex++;
                }
                // Asks the viewer to raise ViewPortChanged with a chart update requested, which
                // leads to drawChart with the new arrays.
                chartViewer.updateViewPort(true, false);               
            }    
        }
    }
}
