/*
 * Prints the device widget or saves it as PDF, depending on the operation definition's Value text.
 * Any other value does nothing, and the operation still reports success.
 */
using System.Xml.Serialization;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DeviceUI.Operations
{
    internal class PrintOperation : OperationBase
    {
        public PrintOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }                
        #region IOperation Members

        public bool Execute()
        {
            // Matching is exact and case-sensitive, so a value such as "print" falls to the
            // default branch.
            switch (OperationDefinition.Value)
            {
                case "Print":
                    _DeviceWidget.Print();
                    break;

                case "SaveAsPDF":
                    _DeviceWidget.SaveToPDF();
                    break;
                
                default:
                    break;
            }
            return true;
        }

        #endregion
    }
}
