/*
 * Shows the device status of the selected PV as an image. When the selected enum data item
 * switches to a new PV, dataItem_PropertyChanged drops the previous status subscription. If the
 * PV's definition names a status variable, it then subscribes to that variable. Each subscription
 * event converts the status to an integer, stores it in DeviceValueStatus and loads the matching
 * image from the device package through LoadDeviceImage and SetImageSource. The handler body runs
 * on PVGrid's dispatcher thread, and each PV name is handled once until the selection changes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using System.Linq;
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
    public partial class PVPDQControl : DataControl
    {
        #region buisness properies

        #region EnableStatus

        /// <summary>
        /// EnableStatus text property
        /// </summary>
        private int _DeviceValueStatus = 3;

        /// <summary>
        /// Property to get and set the EnableStatus text
        /// </summary>
        public int DeviceValueStatus
        {
            // The initial value 3 is the code LoadDeviceImage maps to Good.gif.
            get { return _DeviceValueStatus; }
            set
            {
                // Stored and notified with no range check; the image is chosen separately by
                // LoadDeviceImage.
                _DeviceValueStatus = value;

                OnPropertyChanged("DeviceValueStatus");
            }
        }

        #endregion

        #endregion

        #region Constructor
        public PVPDQControl()
        {
            this.InitializeComponent();

            
        }
        #endregion

        #region Methods
        #region DataControl

        private void SetImageSource(string imageSource)
        {
            // Without a device or package, no image is loaded and nothing is logged.
            if (Device == null || Device.Package == null)
                return;
            var bitmapFrame = Device.Package.GetFileStream(imageSource);

            if (bitmapFrame!=null)
            {
                // The package stream is decoded with BitmapFrame.Create; a null stream is logged
                // instead.
                EnabledStatusSufixImage.Source = BitmapFrame.Create(bitmapFrame);
            }
            else
            {
                _Log.Error(string.Format("1600 HART DTM PDQControl::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", bitmapFrame));
            }
        }
        private ImageSource GetImageSource(string path)
        {
            // Loads by the package file's absolute path rather than by stream, with bitmap caching
            // turned off.
            var _Bitmap = new BitmapImage();
            _Bitmap.BeginInit();
            _Bitmap.CacheOption = BitmapCacheOption.None;
            var pathToLoad = Device.Package.GetFileAbsoultePath(path);
            _Bitmap.UriSource = new Uri(pathToLoad, UriKind.Absolute);
            _Bitmap.EndInit();
            return _Bitmap;
        }

        private void LoadDeviceImage(string value)
        {
            // Status codes arrive as text: "0" Bad, "1" Degraded, "2" Simulated, "3" Good. Any
            // other code, such as "7", also shows Good.gif.
            switch (value)
            {
                //Bad
                case "0":
                    SetImageSource("Bad.gif");
                    break;

                //Degraded
                case "1":
                    SetImageSource("Degraded.gif");
                    break;

                //Simulated
                case "2":
                    SetImageSource("Simulated.gif");
                    break;

                //Good
                case "3":
                    SetImageSource("Good.gif");
                    break;

                default:
                    SetImageSource("Good.gif");
                    break;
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
            // Off the UI thread, the else at the end re-invokes this handler through PVGrid's
            // dispatcher and waits for it.
            if (PVGrid.Dispatcher.CheckAccess())

            {
                var enumDataItem = sender as EnumDataItem;

                // Only a newly selected PV name is handled; repeats of the same name are ignored.
                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null && enumDataItem.CurrentEnumDataValue.Text != null && _CurrentPvName != enumDataItem.CurrentEnumDataValue.Name)
                {
                    _CurrentPvName = enumDataItem.CurrentEnumDataValue.Name;

                    // The previous status subscription is unsubscribed and removed first, even
                    // when the new PV turns out to have no status variable.
                    if (_GaugeLimitSubscription != null)
                    {
                        _GaugeLimitSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_GaugeLimitSubscription);
                        _GaugeLimitSubscription = null;
                    }

                    

                    var defination = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);
                    // _PVStatus becomes null when there is no definition. With no status variable
                    // nothing is subscribed, and the image keeps its last state.
                    _PVStatus = defination == null ? null : defination.Status;
                    if (defination == null ||defination.Status == null)
                        return;


                    // The fresh subscription polls only the status variable, with interval 7 and
                    // priority 0.
                    _GaugeLimitSubscription = new DeviceDataIntervalSubscription(System.Guid.NewGuid().ToString(), Controller.Device);
                    UIDispatcher UIDispatcher = new UIDispatcher(_GaugeLimitSubscription);



                    _GaugeLimitSubscription.AddItem(new Item(defination.Status));
                    

                    UIDispatcher.DeviceSubscriptionEvent += _GaugeLimitSubscription_DeviceSubscriptionEvent;

                    _GaugeLimitSubscription.PublishingInterval = 7;
                    _GaugeLimitSubscription.Priority = 0;
                    Controller.Device.AddSubscription(_GaugeLimitSubscription);
                    _GaugeLimitSubscription.Subscribe();
                }
            }
            else
                PVGrid.Dispatcher.Invoke(DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged), sender, e);

        }

        /// <summary>
        /// Handles the DeviceSubscriptionEvent event of the _GaugeLimitSubscription control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.SubscriptionEvent"/> instance containing the event data.</param>
        void _GaugeLimitSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }
            // Only events that contain the status variable are used.
            if (eventArgs.Response.ResultCollection.Contains(_PVStatus))
            {
                object deviceValueStatus = (eventArgs.Response.ResultCollection[_PVStatus] as SOLRELIO.Data.ItemValue).Value;

                // Convert.ToInt16 turns a null value into 0, so a missing status shows Bad.gif,
                // while a value of 2 shows Simulated.gif.
                DeviceValueStatus = Convert.ToInt16(deviceValueStatus);
                LoadDeviceImage(DeviceValueStatus.ToString());

                
            }
        }
        #endregion
        #endregion
        #region fields
        /// <summary>
        /// Last handled PV name; it keeps repeated notifications from rebuilding the subscription.
        /// </summary>
        private string _CurrentPvName = string.Empty;
        private string _PVStatus = string.Empty;
        private DeviceDataIntervalSubscription _GaugeLimitSubscription;        
        #endregion
    }
}
