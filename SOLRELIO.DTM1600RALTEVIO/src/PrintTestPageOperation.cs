/*
 * Writes true to the device's "PrintTestPage" item and returns whether that write's status code is
 * good.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class PrintTestPageOperation : OperationBase
    {
        public PrintTestPageOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            

        }

        public override bool Execute()
        {
            // No widget is deactivated here; the write status is the whole result.
            if (StatusCode.IsGood(this.Device.Write("PrintTestPage", true)))
            {
                
                return true;
            }
            else
                return false;
            
        }
    }
}
