using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// A user-defined method to setup dynamic content in DTM.
    /// </summary>
    internal class SoftwareCoreRevisionmediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// constructor of the class SoftwareCoreRevisionmediator, which took all the dynamic labels defined in DTM. 
        /// </summary>
        /// <param name="name">name of the instance</param>
        /// <param name="dataConfiguration">instance of Ctor</param>
        /// <param name="widgetDefinition">widget definition</param>
        /// <param name="logger">ILogger</param>
        public SoftwareCoreRevisionmediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructor
       
        /// <summary>
        /// A user-defined method to subscribe to data changes from one or more device items through it's
        /// parent instance of the DTM in the Plant Resources tree. 
        /// </summary>
        /// <remarks>
        /// This method is called when the user selects a DTM from the Plant Resources tree.
        /// </remarks>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            HandleEquationLabel();
        }

        /// <summary>
        /// Visibility of Core Input Voltage Decimals control will be set based on CpSoftwarevalue.
        /// </summary>
        private void HandleEquationLabel()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("SoftwareCoreRevisionmediator :: HandleEquationLabel : Verification Value is NULL");
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("CPSoftwareRevision"));

            // The revision is read at priority 0, below the priority 1 used by the method pages.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { Priority = 0, SessionID = _DeviceWidget.SessionID }, itemCollection, (readResponse) =>
            {
                if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("CPSoftwareRevision") && readResponse.ResultCollection["CPSoftwareRevision"].Value != null)
                {
                    Object cpSoftwareRevision = readResponse.ResultCollection["CPSoftwareRevision"].Value;

                    if (cpSoftwareRevision != null && Convert.ToDouble(cpSoftwareRevision) <= 3.6)
                    {
                        if (_DeviceWidget == null)
                        {
                            _Log.Error("SoftwareCoreRevisionmediator :: HandleEquationLabel : DeviceWidget is Null");
                            return;
                        }
                        IControl iControl = _DeviceWidget.GetControl("CoreInputVoltageDecimals");

                        if(iControl != null)
                        {
                            // The control is only ever hidden here, never shown again, so a later
                            // read of a newer revision does not restore it.
                            iControl.Visible = false;
                        }
                        else
                        {
                            _Log.Error("SoftwareCoreRevisionmediator :: HandleEquationLabel : IControl Value is NULL");
                        }
                    }
                }
            });
        }
    }
}
