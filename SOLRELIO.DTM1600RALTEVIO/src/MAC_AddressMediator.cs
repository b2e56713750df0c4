namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Class to format the MAC address values into their mask data items
    /// </summary>
    public class MAC_AddressMediator : WidgetMediatorBase
    {
        #region Constructors
        /// <summary>
        /// Intializes a new instance of MAC_AddressMediator
        /// </summary>
        /// <param name="name">string, Logical name of the widget.</param>
        /// <param name="dataConfiguration">IWidgetController, Reference to the widget controller.</param>
        /// <param name="widgetDefinition">WidgetDefinition, Reference to the widget defination.</param>
        /// <param name="logger">Logger, Logger object for logging purpose.</param>
        public MAC_AddressMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructors

        #region Methods


        /// <summary>
        /// Called after subscribe
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="eventArgs">The subscription event</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // An error status or a missing result set leaves both mask items unchanged.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("MAC_AddressMediator :: AfterSubscribe :  Response value is Null");
                return;
            }
            // MACaddress1 with MACaddress2 gives MACaddress1Mask, MACaddress1 with MACaddress3 gives MACaddress2Mask.
            if (eventArgs.Response.ResultCollection.Contains("MACaddress1") && eventArgs.Response.ResultCollection.Contains("MACaddress2"))
            {
                // Each part takes three bytes starting at index 1 and prints them as
                // hyphen-separated hex, so bytes 00 0A 1B 2C and 00 3D 4E 5F become
                // "0A-1B-2C-3D-4E-5F".
                string str = Format(eventArgs.Response.ResultCollection["MACaddress1"].Value, 1, 3) + "-" + Format(eventArgs.Response.ResultCollection["MACaddress2"].Value, 1, 3);
                _DeviceWidget.GetItem("MACaddress1Mask").SetDeviceValue(new ItemValueResult() { Name = "MACaddress1Mask", Value = str });
            }
            if (eventArgs.Response.ResultCollection.Contains("MACaddress1") && eventArgs.Response.ResultCollection.Contains("MACaddress3"))
            {
                string str = Format(eventArgs.Response.ResultCollection["MACaddress1"].Value, 1, 3) + "-" + Format(eventArgs.Response.ResultCollection["MACaddress3"].Value, 1, 3);
                _DeviceWidget.GetItem("MACaddress2Mask").SetDeviceValue(new ItemValueResult() { Name = "MACaddress2Mask", Value = str });
            }

        }

        /// <summary>
        /// Returns an empty string for null or non-byte values. An array shorter than startindex
        /// plus length passes the length check but makes the copy throw; the catch then returns
        /// value.ToString() instead.
        /// </summary>
        private string Format(object value, int startindex = 1, int length = 3)
        {
            string outputValue = string.Empty;
            try
            {
                if (value != null)
                {
                    var val = value as byte[];
                    if (val != null && val.Length >= length)
                    {
                        byte[] byteArray = new byte[length];
                        Array.Copy(val, startindex, byteArray, 0, byteArray.Length);
                        outputValue = BitConverter.ToString(byteArray);
                    }
                }
            }
            catch (Exception exception)
            {
                if (value != null)
                {
                    outputValue = value.ToString();
                }

                _Log.Error("MACAddressFormatter : Failed to format the value in MACAddressFormatter" + exception);
            }
            return outputValue;
        }

        #endregion Methods
    }
}
