/*
 * Hides the CoreInputVoltageDecimals control when the device's core software revision is 3.6 or
 * lower. When the subscription is initialized, HandleEquationLabel starts an asynchronous read of
 * CPSoftwareRevision. The callback compares the numeric value once it arrives. The control is only
 * ever hidden here; for a newer revision its visibility is left as the widget defines it.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    ///   This mediator hides CoreInputVoltageDecimals when the core software revision is 3.6 or lower.
    /// </summary>
  class SoftwareCoreRevisionmediator:SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public SoftwareCoreRevisionmediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger): base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
      
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            HandleEquationLabel();
        }

        private void HandleEquationLabel()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("SoftwareCoreRevisionmediator :: HandleEquationLabel : Verification Value is NULL");
                return;
            }
            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item("CPSoftwareRevision"));
            // The callback runs after this method has returned, so the widget is checked again
            // inside it before use.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 1 }, itemCollection, delegate(ReadResponse readResponse)
            {
                // A failed read, a bad status, a missing item or a null value skips the whole
                // check and leaves the control as it was.
                if ((readResponse != null) && (readResponse.ResultCollection != null) && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("CPSoftwareRevision") && readResponse.ResultCollection["CPSoftwareRevision"].Value != null)
                {
                    var cpSoftwareRevision = readResponse.ResultCollection["CPSoftwareRevision"].Value;
                    // The value is converted to a double, so 3.6 or 3.5 hides the control while
                    // 3.7 or 4.0 leaves it alone.
                    if ((cpSoftwareRevision != null) && (System.Convert.ToDouble(cpSoftwareRevision) <= 3.6))
                    {
                        if (_DeviceWidget == null)
                        {
                            _Log.Error("SoftwareCoreRevisionmediator :: HandleEquationLabel : DeviceWidget is Null");
                            return;
                        }
                        var coreInputVoltageDecimals = _DeviceWidget.GetControl("CoreInputVoltageDecimals");
                        if (coreInputVoltageDecimals != null)
                        {
                            coreInputVoltageDecimals.Visible = false;
                            return;
                        }
                        // Reached only when the revision qualifies but the widget has no
                        // CoreInputVoltageDecimals control.
                        _Log.Error("SoftwareCoreRevisionmediator :: HandleEquationLabel : IControl Value is NULL");
                    }
                }
            });
        }
  }
}
