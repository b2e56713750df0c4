using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace DtmUI.Tests
{
    /// <summary>
    /// An operation of a screen (as the operations of 005-014): it writes its definition's value to
    /// the damping through the controller's widget IO.
    /// </summary>
    public class SetDampingOperation : OperationBase, IOperation
    {
        public SetDampingOperation(IWidgetController controller, ILogger logger)
            : base(controller, logger)
        {
        }

        public bool Execute()
        {
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("DampingValue", float.Parse(OperationDefinition.Value, System.Globalization.CultureInfo.InvariantCulture)));
            _DeviceWidget.AsyncIO.WriteAsync(new OperationContext(), items, response => { });
            return true;
        }
    }
}
