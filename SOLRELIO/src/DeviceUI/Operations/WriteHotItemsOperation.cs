/*
 * Writes the widget's hot items to the device and, only if that write reports a good status,
 * starts a refresh of the widget.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DeviceUI.Operations
{
    public class WriteHotItemsOperation : OperationBase, IOperation, System.IDisposable
    {
        private SOLRELIO.Localization.IResourceProvider _stringProvider;


        public WriteHotItemsOperation(IWidgetController DeviceDataConfiguration, ILogger logger)
            : base(DeviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Returns false without refreshing on a status that isn't good; otherwise true is returned
        /// right after RefreshAsync is called.
        /// </summary>
        public virtual bool Execute()
        {
            _stringProvider = _DeviceWidget.Device.ResourceProvider;

            StatusCode result = _DeviceWidget.WriteHotItems();

            if (!StatusCode.IsGood(result))
            {
                return false;
            }

            _DeviceWidget.RefreshAsync();

            return true;
        }
    }
}
