/*
 * Shows or hides the milliamp input value controls according to the milliamp input source once a
 * subscription completes. After the base handling, AfterSubscribe reads the source item from the
 * widget and the three controls by name. A None source hides the 4 mA and 20 mA value controls,
 * and any other source shows them. The damping control is shown in both cases.
 */
using SOLRELIO.DTM5700DTM.Enums;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class <see cref="NoneVaribleAssignment"/> provides implementation function to handle display of controls based on selections
    /// </summary>
    internal class NoneVaribleAssignment : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public NoneVaribleAssignment(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
          : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method used to show or hide the mA input controls based on the mA input source
        /// </summary>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // This check only logs, and execution continues to the item lookup either way.
            if (_DeviceWidget == null
               || _DeviceWidget.Device == null)
            {
                _Log.Error("NoneVaribleAssignment :: AfterSubscribe : Verification value is NULL");

            }

            // The source comes from the widget's current item value, not from a device read.
            SOLRELIO.Data.DataItem mAiSource = _DeviceWidget.GetItem(Commands.MilliampInputOutputProps.MilliampInputSource);
            if (mAiSource == null
                || mAiSource.Value == null)
            {
                _Log.Error("NoneVaribleAssignment :: AfterSubscribe : MilliampInputSource value is NULL");
                return;

            }

            IControl AtValue20mA = _DeviceWidget.GetControl("mAISourceValueAt20mA");
            IControl AtValue4mA = _DeviceWidget.GetControl("mAISourceValueAt4mA");
            IControl Damping = _DeviceWidget.GetControl("MAIDamping");

            // All three controls must exist; if any is missing, none of them is changed.
            if (AtValue20mA == null || AtValue4mA == null || Damping == null)
            {
                _Log.Error("NoneVaribleAssignment :: AfterSubscribe : verification value is NULL");
                return;
            }

            // Convert.ToInt16 throws for a source value that is not numeric or lies outside the
            // Int16 range.
            if (Convert.ToInt16(mAiSource.Value) == (int)Commands.MilliampInputOutputProps.MilliampInputSourceEnum.None)
            {
                AtValue4mA.Visible = false;
                AtValue20mA.Visible = false;
                Damping.Visible = true;
            }
            else
            {
                AtValue4mA.Visible = true;
                AtValue20mA.Visible = true;
                Damping.Visible = true;
            }
        }
    }
}
