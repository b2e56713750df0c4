/*
 * Writes true to the device's "AbortPrint" item and reports whether that write came back with a
 * good status code.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class AbortPrintOperation : OperationBase
    {
        public AbortPrintOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {


        }

        public override bool Execute()
        {
            // No widget is deactivated here; the write status is the whole result.
            if (StatusCode.IsGood(this.Device.Write("AbortPrint", true)))
            {

                return true;
            }
            else
                return false;

        }
    }
}
