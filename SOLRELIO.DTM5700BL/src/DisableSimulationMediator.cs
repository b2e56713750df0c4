/*
 * Sets the visibility of the simulation control from two boolean device values once a subscription
 * completes. AfterSubscribe validates the widget, the subscription response and both values, then
 * parses each one as a boolean. It shows the control named EnableSimulationMode when either
 * simulation flag is true and hides it when both are false. Any failed check or parse returns
 * early and leaves visibility as it was.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class <see cref="DisableSimulationMediator"/> handle display of controls based on widget collections
    /// </summary>
    public class DisableSimulationMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        /// <summary>
        /// public constructor for <see cref="DisableSimulationMediator"/>
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        /// <param name="logger"></param>
        public DisableSimulationMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method used to show or hide the simulation control based on the simulation mode values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // Control lookup needs the widget, so without it nothing can be changed.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("DisableSimulationMediator :: AfterSubscribe : _DeviceWidget or _DeviceWidget.Device is Null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("DisableSimulationMediator :: AfterSubscribe : eventArgs oreventArgs.Response or ResultCollection is Null");
                return;
            }

            // This exit is taken only when neither key is present; when just one is present, the
            // code goes on to read both.
            if (!eventArgs.Response.ResultCollection.Contains("EnableSimulationMode") 
                && !eventArgs.Response.ResultCollection.Contains("EnableAlertSimulationMode"))
            {
                _Log.Error("DisableSimulationMediator :: AfterSubscribe : eventArgs oreventArgs.Response or ResultCollection is Null");
                return;
            }


            if (eventArgs.Response.ResultCollection["EnableSimulationMode"].Value== null
                || eventArgs.Response.ResultCollection["EnableAlertSimulationMode"].Value == null)
            {
                _Log.Error("DisableSimulationMediator :: AfterSubscribe : Verification value is Null");
                return;
            }

            // TryParse overwrites the initial false of alertSimulationMode either way. Text other
            // than true or false, in any letter case, ends the method with no visibility change.
            bool simulationMode, alertSimulationMode= false;
            if (!bool.TryParse(eventArgs.Response.ResultCollection["EnableSimulationMode"].Value.ToString(), out simulationMode))
            {
                return;
            }
            if (!bool.TryParse(eventArgs.Response.ResultCollection["EnableAlertSimulationMode"].Value.ToString(), out alertSimulationMode))
            {
                return;
            }

            // For example, simulation false with alert simulation true gives true and shows the
            // control, while only false with false hides it.
            if (simulationMode || alertSimulationMode)
            {
                HideOrShowControl("EnableSimulationMode", true);
            }
            else
            {
                HideOrShowControl("EnableSimulationMode", false);
            }

        }

        /// <summary>
        /// A missing widget or control is ignored without logging, unlike in the subscription
        /// handler.
        /// </summary>
        private void HideOrShowControl(string name,bool status)
        {
            if (_DeviceWidget == null)
            {
                return;
            }

            IControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                control.Visible = status;
            }
        }
    }
}
