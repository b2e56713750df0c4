/*
 * Shows a status image for the process variable that a bound enum data item selects. When the
 * selected name changes, dataItem_PropertyChanged looks up that variable's Status item and
 * replaces any earlier interval subscription with a new one that polls it. Each result arrives
 * through the UIDispatcher event. It is turned into an integer, stored in DeviceValueStatus, and
 * mapped by LoadDeviceImage to a gif read from the device package. OnUnLoaded detaches the
 * handlers and takes the subscription off the device. A later OnLoaded re-registers the same
 * subscription object, and Dispose clears the image and releases the subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Interaction logic for PVPDQControl.xaml
    /// </summary>
    public partial class PVPDQControl : DataControl
    {
        #region member vaiables
        /// <summary>
        /// Polls the Status item of the variable now followed. It is replaced on each change of
        /// variable, kept across unload and load, and disposed on replacement or in Dispose.
        /// </summary>
        private DeviceDataIntervalSubscription _GaugeLimitSubscription;
        /// <summary>
        /// Raises DeviceSubscriptionEvent for the current subscription. It is recreated with every
        /// new subscription, so the handler must be detached from the old instance before this
        /// field is overwritten.
        /// </summary>
        private UIDispatcher _Dispather;
        /// <summary>
        /// Set by OnUnLoaded only after a subscription was found and removed from the device.
        /// OnLoaded re-registers only when it is true.
        /// </summary>
        private bool _IsControlUnloaded;

        // member vaiable to store the PV Status label name
        private string _CurrentPvName = string.Empty;
        /// <summary>
        /// Get or Sets the PV Status
        /// </summary>
        private string _PVStatus = string.Empty;

        // Device Value for Status
        private Int32 _DeviceValueStatus = 3;

        /// <summary>
        /// To get and set DeviceValueStatus
        /// </summary>
        public Int32 DeviceValueStatus
        {
            // The backing field starts at 3, which LoadDeviceImage maps to Good.gif, until the
            // first status result arrives.
            get
            {
                return _DeviceValueStatus;
            }
            set
            {
                _DeviceValueStatus = value;
                // Raises the change notification so that bindings resolved through DataContext =
                // this refresh.
                OnPropertyChanged("DeviceValueStatus");
            }
        }
        #endregion

        #region Constructor

        public PVPDQControl()
        {
            InitializeComponent();
            // Dispose removes both handlers again.
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnLoaded);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Method to set the ImageSource
        /// </summary>
        /// <param name="imageSource"> string variable holding the Image Source File Name</param>
        /// <returns></returns>
        private void SetImageSource(string imageSource)
        {
            // Images come from the device package. Without a device or package, nothing is loaded
            // and the previous image stays.
            if ((this.Device == null) || (this.Device.Package == null))
                return;
            var stream = this.Device.Package.GetFileStream(imageSource);

            if (stream != null)
            {
                // BitmapFrame.Create decodes the package stream. When no stream is returned, only
                // an error is logged and the old image remains shown.
                EnabledStatusSufixImage.Source = BitmapFrame.Create(stream);
            }
            else _Log.Error(string.Format("5700 HART DTM PDQControl::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", imageSource));
        }

        /// <summary>
        /// Method to get the ImageSource
        /// </summary>
        /// <param name="path"> string variable for Source</param>
        /// <returns></returns>
        private ImageSource GetImageSource(string path)
        {
            // Builds a BitmapImage from the package file's absolute path rather than from a
            // stream. With BitmapCacheOption.None, no in-memory copy is kept and requests for the
            // image go to the file.
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.None;           
            string absoultePath = Device.Package.GetFileAbsoultePath(path);
            bitmapImage.UriSource = new Uri(absoultePath, UriKind.Absolute);
            bitmapImage.EndInit();
            return bitmapImage;
        }
        #region Refactored Method

        /// <summary>
        /// Method for loading the Image based on the value of Process Device Status
        /// </summary>
        /// <param name="value"> string variable holding the process device status</param>
        private void LoadDeviceImage(string value)
        {
            //Enabled
            switch (value)
            {
                // Status codes arrive as strings: "0" Bad, "1" Degraded, "2" Simulated and "3"
                // Good. Any other text, for example "7" or "-1", also shows Good.gif.
                case "0":
                    SetImageSource("Bad.gif");
                    break;
                case "1":
                    SetImageSource("Degraded.gif");
                    break;
                case "2":
                    SetImageSource("Simulated.gif");
                    break;
                case "3":
                    SetImageSource("Good.gif");
                    break;
                default:
                    SetImageSource("Good.gif");
                    break;
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Event Handler for Item_PropertyChanged event
        /// </summary>
        /// <param name="sender">object holding the object reference of the subscribed names</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void dataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The notification can be raised off the UI thread. The work is done only on the
            // grid's dispatcher thread; otherwise the else branch re-enters this handler there.
            if (PVGrid.Dispatcher.CheckAccess())
            {      
                var dataItem = sender as EnumDataItem;
                // Proceeds only when the selected value has text and its name differs from the one
                // already followed. Repeat notifications for the same name return without
                // rebuilding the subscription.
                if ((dataItem != null) && (dataItem.CurrentEnumDataValue != null)
                    && (dataItem.CurrentEnumDataValue.Text != null)
                    && (_CurrentPvName != dataItem.CurrentEnumDataValue.Name))
                {
                    // The name is recorded before the definition lookup. A variable with no
                    // definition or no Status item is therefore not retried until the name changes
                    // or OnUnLoaded clears it.
                    _CurrentPvName = dataItem.CurrentEnumDataValue.Name;
                    var variableDefinition = Device.GetVariableDefinition(dataItem.CurrentEnumDataValue.Name);
                    // _PVStatus is the key the subscription callback looks for in each result set.
                    // While it is null, every result is ignored.
                    _PVStatus = (variableDefinition != null) ? variableDefinition.Status : null;
                    if ((variableDefinition == null) || (variableDefinition.Status == null))
                        return;
                    
                    // Detaching from the old dispatcher before replacing it stops the old
                    // subscription's events from reaching this control.
                    if (_Dispather != null)
                        _Dispather.DeviceSubscriptionEvent -= _GaugeLimitSubscription_DeviceSubscriptionEvent;
                    if (_GaugeLimitSubscription != null)
                    {
                        // The old subscription is removed from the device and disposed before the
                        // new one is created, so only one subscription per control is registered.
                        Controller.Device.RemoveSubscription(_GaugeLimitSubscription);
                        _GaugeLimitSubscription.Dispose();
                    }
                    // A GUID name gives each subscription a distinct name, which OnUnLoaded uses
                    // with GetSubscription.
                    _GaugeLimitSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
                    _Dispather = new UIDispatcher(_GaugeLimitSubscription);
                    _GaugeLimitSubscription.AddItem(new Item(variableDefinition.Status));
                    _Dispather.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;
                    // Interval and priority are set before AddSubscription and Subscribe. OnLoaded
                    // applies the same values when it re-registers.
                    _GaugeLimitSubscription.PublishingInterval = 7;
                    _GaugeLimitSubscription.Priority = 0;
                    Controller.Device.AddSubscription(_GaugeLimitSubscription);
                    _GaugeLimitSubscription.Subscribe();
                }
            }
            else
            {
                // Invoke is synchronous: the calling thread waits until the UI thread has run the
                // handler with the same sender and arguments.
                this.PVGrid.Dispatcher.Invoke(DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged), sender, new object[] { e });
            }
        }

        /// <summary>
        /// Event to receive subscribed data
        /// </summary>
        /// <param name="sender">Subscription reference</param>
        /// <param name="eventArgs">SubscriptionEvent for subscribed Tagnames</param>
        private void _GaugeLimitSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Drops empty responses, and updates that arrive while no status item name is known.
            if ((eventArgs == null) || (eventArgs.Response == null) || (eventArgs.Response.ResultCollection == null)
                || string.IsNullOrEmpty(_PVStatus))
                return;
            if (eventArgs.Response.ResultCollection.Contains(_PVStatus))
            {
                object value = eventArgs.Response.ResultCollection[_PVStatus].Value;
                if (value != null)
                {
                    // Convert.ToInt16 turns the raw value into a number. The number is formatted
                    // back to text to match the switch cases: a value of 2 stores 2 and loads
                    // Simulated.gif.
                    DeviceValueStatus = Convert.ToInt16(value);
                    LoadDeviceImage(DeviceValueStatus.ToString());
                }
            }
        }

        /// <summary>
        /// Method OnLoaded
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // The first Loaded does nothing, because the subscription is created in the
            // property-change handler. Only a load that follows an OnUnLoaded that removed the
            // subscription registers it again.
            if (_IsControlUnloaded)
            {
                // The status item is added again to the reused subscription object before it is
                // handed back to the device.
                _GaugeLimitSubscription.AddItem(new Item(_PVStatus));
                _Dispather.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;
                _GaugeLimitSubscription.PublishingInterval = 7;
                _GaugeLimitSubscription.Priority = 0;
                Controller.Device.AddSubscription(_GaugeLimitSubscription);
                _GaugeLimitSubscription.Subscribe();
                // Makes XAML bindings such as DeviceValueStatus resolve against this control.
                this.DataContext = this;
                _IsControlUnloaded = false;
            }
        }

        /// <summary>
        /// Method OnUnLoaded
        /// </summary>
        private void OnUnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // Clearing the name lets the first notification after a reload rebuild the
            // subscription, even for the same variable.
            _CurrentPvName = string.Empty;
            if (this.DataItem != null)
            {
                (this.DataItem as DataItem).PropertyChanged -= dataItem_PropertyChanged;
            }
            if(_Dispather != null)
            {
                _Dispather.DeviceSubscriptionEvent -= _GaugeLimitSubscription_DeviceSubscriptionEvent;
            }
            // Without a subscription, controller or device, the method returns before setting the
            // flag, so the next Loaded does not resubscribe.
            if ((_GaugeLimitSubscription == null) ||
            (Controller == null) || (Controller.Device == null))
                return;
            // The subscription is looked up by name and removed from the device, but the object is
            // kept so that OnLoaded can register it again.
            var subscription = Controller.Device.GetSubscription(_GaugeLimitSubscription.Name);
            if (subscription != null)
                Controller.Device.RemoveSubscription(subscription);
            _IsControlUnloaded = true;
        }

        #endregion

        #endregion

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (EnabledStatusSufixImage != null)
                {
                    EnabledStatusSufixImage.Source = null;//release the source held by image control
                }

                // Unhooking load and unload first stops a later event from using the subscription
                // that is released below.
                this.Unloaded -= new RoutedEventHandler(OnUnLoaded);
                this.Loaded -= new RoutedEventHandler(OnLoaded);
                if (this.DataItem != null)
                {
                    (this.DataItem as DataItem).PropertyChanged -= dataItem_PropertyChanged;
                }
                if(_Dispather != null)
                {
                    _Dispather.DeviceSubscriptionEvent -= _GaugeLimitSubscription_DeviceSubscriptionEvent;                
                }
                if ((this.Controller != null) &&
                    (this.Controller.Device != null) &&
                    _GaugeLimitSubscription != null)
                {
                    // Removed from the device, disposed and nulled, so no later path reaches the
                    // released object.
                    this.Controller.Device.RemoveSubscription(_GaugeLimitSubscription);
                    _GaugeLimitSubscription.Dispose();
                    _GaugeLimitSubscription = null;
                }
            }
            // The base class runs its own disposal after this control's resources are released.
            base.Dispose(disposable);
        }

        /// <summary>
        /// Matches the handler's signature so that Dispatcher.Invoke can re-enter it on the UI
        /// thread.
        /// </summary>
        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);
    }
}
