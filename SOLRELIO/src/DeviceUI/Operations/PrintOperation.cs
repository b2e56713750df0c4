/*
 * Prints, or saves as PDF, through the widget controller, choosing by the text of the operation
 * definition's value.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
namespace SOLRELIO.DeviceUI.Operations
{
    class PrintOperation : OperationBase, IOperation, System.IDisposable
    {
        public PrintOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        public bool Execute()
        {

            // The match is case-sensitive. Any other value, including null, does nothing and
            // Execute still returns true. OperationDefinition must be set first.
            switch (OperationDefinition.Value)
            {

                case "Print":
                    _DeviceWidget.Print();
                    break;
                case "SaveAsPDF":
                    _DeviceWidget.SaveToPDF();
                    break;
            }
            return true;
        }
    }
}
