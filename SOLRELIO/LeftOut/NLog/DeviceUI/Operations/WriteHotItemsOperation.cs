using System;
using System.Xml.Serialization;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DeviceUI.Operations
{
    /// <summary>
    /// It writes all the hot items without prompting any warning message
    /// </summary>
    public class WriteHotItemsOperation : OperationBase
    {
        /// <summary>
        /// String provider to retreive and prompt the messages
        /// </summary>
        private IResourceProvider _stringProvider;


        public WriteHotItemsOperation(IWidgetController DeviceDataConfiguration, Logger logger)
            : base(DeviceDataConfiguration, logger)
        {
        }

        #region IOperation Members


        /// <summary>
        /// Writes every hot item in one call. On a bad status it returns false without refreshing,
        /// so the edited values stay shown for another try.
        /// </summary>
        public virtual bool Execute()
        {
            // The string provider is cached from the device on each run, not in the constructor.
            _stringProvider = _DeviceWidget.Device.ResourceProvider;
            StatusCode status = _DeviceWidget.WriteHotItems();
            if (!StatusCode.IsGood(status))
            {
                return false;
            }

            // Starts an async refresh only after a good write, so the view reloads the device
            // values just written.
            _DeviceWidget.RefreshAsync();
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Writes the hot items in the same way as WriteHotItemsOperation.
    /// </summary>
    public class WriteHotItemsWithWarningOperation : WriteHotItemsOperation
    {
        public WriteHotItemsWithWarningOperation(IWidgetController DeviceDataConfiguration, Logger logger)
            : base(DeviceDataConfiguration, logger)
        {
        }

        #region IOperation Members

        /// <summary>
        /// Adds nothing to the base write; no warning is shown here.
        /// </summary>
        public override bool Execute()
        {
            return base.Execute();
        }

        #endregion
    }
}
