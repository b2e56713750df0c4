/*
 * Handles the first usable subscription result for this widget. AfterSubscribe runs the base
 * handling first. It then returns with a logged error if the widget or its device is missing, or
 * if the response is absent, lacks a result collection or has an error status. Only the first call
 * that passes these checks enters the variable-code block, which sets _IsPVUnitUpdated and builds
 * DataItemEventArgs for each of four variable-code items present in the results.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using System;
using System.Linq;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    class VariableMappingMediator: WidgetMediatorBase
    {
        /// <summary>
        /// Starts false and becomes true after the first valid response, so later subscription
        /// events skip the variable-code block for the life of this mediator.
        /// </summary>
        private Boolean _IsPVUnitUpdated;
        public VariableMappingMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <see cref="WidgetMediatorBase"/>
        public override void AfterSubscribe(Object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("VariableMappingMediator :: AfterSubscribe : Verification value is Null.");
                return;
            }

            // An error status returns here before the flag is touched, so a failed read does not
            // use up the one-time block and a later valid response can still run it.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("VariableMappingMediator :: AfterSubscribe : Response  is Null.");
                return;
            }
            if (!_IsPVUnitUpdated )
            {
                // The flag is set before the item checks, so the block runs only once even when
                // none of the four codes appear in that response.
                _IsPVUnitUpdated = true;

                if (eventArgs.Response.ResultCollection.Contains("PrimaryMAOVariableCode1"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("PrimaryMAOVariableCode1"));
                }
                if (eventArgs.Response.ResultCollection.Contains("SecondaryVariableCodeHART1"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("SecondaryVariableCodeHART1"));
                }
                if (eventArgs.Response.ResultCollection.Contains("FreqPulseOutputVariableCode1"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("FreqPulseOutputVariableCode1"));
                }
                if (eventArgs.Response.ResultCollection.Contains("QuaternaryVariableCodeHART"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("QuaternaryVariableCodeHART"));
                }
            }
        }

    }
}
