/*
 * Decides which license panels the widget shows by reading two feature-key values from the device
 * during initialization. Initialize sends one asynchronous read of both items, and the callback
 * parses each value as an unsigned integer. From whether each is zero, it picks one of four
 * visibility settings for the "NoFeaturesLicense", "ViewPermanentFeaturesSet" and
 * "ViewTemporaryFeaturesSet" controls, applied through HideOrShowControls. The controls therefore
 * change only when the read completes, not when Initialize returns.
 */
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using System;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// NoLicenseMediator class
    /// </summary>
    class NoLicenseMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoLicenseMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="dataConfiguration">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public NoLicenseMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition,logger)

        { 
            _Log = logger;
        }

        /// <summary>
        /// Does initialization of view
        /// </summary>
        public override void Initialize()
        {
            // These locals are declared outside the callback and assigned only inside it, by the
            // TryParse calls, once the response has arrived.
            uint permanentLicenseValue;
            uint temporaryLicenseValue;
            base.Initialize();

            // The callback looks both items up by name in the result collection, not by their
            // position in this request.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("FeatureKeyCodePermanentLicense"));
            items.Add(new Item("FeatureKeyCodeLicense"));

            // The item collection is already built at this point, but a null widget or device only
            // logs and returns without sending any read.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("NoLicenseMediator :: Initialize : verification value is NULL");
                return;
            }

            // The read carries the widget's session id in its OperationContext. The lambda runs
            // when the response arrives and is the only place these controls are changed.
            _DeviceWidget.Device.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items,
                readResponse =>
                {
                    // A null response or result collection is logged and leaves every control as
                    // it was.
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("NoLicenseMediator :: ReadAsync : ReadResponse is NULL");
                        return;
                    }
                    ItemValueResultCollection resultColl = readResponse.ResultCollection;
                    // Both values must be present and non-null. If either is missing, the whole
                    // decision is skipped and the else branch logs an error, leaving visibility
                    // untouched.
                    if (resultColl.Contains("FeatureKeyCodePermanentLicense") && resultColl["FeatureKeyCodePermanentLicense"].Value != null &&
                        resultColl.Contains("FeatureKeyCodeLicense") && resultColl["FeatureKeyCodeLicense"].Value != null)
                    {
                        bool is1 = uint.TryParse(resultColl["FeatureKeyCodePermanentLicense"].Value.ToString(), out permanentLicenseValue);
                        bool is2 = uint.TryParse(resultColl["FeatureKeyCodeLicense"].Value.ToString(), out temporaryLicenseValue);

                        // If either value fails to parse as a uint (text, a negative number or one
                        // too large), the callback returns without logging and without changing
                        // any control.
                        if (!is1 || !is2) { return; }
                        // Zero means no license of that kind. For example, permanent 0 and
                        // temporary 5 shows only the temporary set, and permanent 3 and temporary
                        // 0 shows only the permanent set. Both nonzero shows both sets, and both
                        // zero shows just the no-license control.
                        if (permanentLicenseValue == 0 && temporaryLicenseValue == 0)
                        {
                            HideOrShowControls("NoFeaturesLicense", true);
                            HideOrShowControls("ViewPermanentFeaturesSet", false);
                            HideOrShowControls("ViewTemporaryFeaturesSet", false);
                        }
                        else if (permanentLicenseValue == 0 && temporaryLicenseValue != 0)
                        {
                            HideOrShowControls("NoFeaturesLicense", false);
                            HideOrShowControls("ViewPermanentFeaturesSet", false);
                            HideOrShowControls("ViewTemporaryFeaturesSet", true);
                        }
                        else if (permanentLicenseValue != 0 && temporaryLicenseValue == 0)
                        {
                            HideOrShowControls("NoFeaturesLicense", false);
                            HideOrShowControls("ViewPermanentFeaturesSet", true);
                            HideOrShowControls("ViewTemporaryFeaturesSet", false);
                        }
                        else
                        {
                            HideOrShowControls("NoFeaturesLicense", false);
                            HideOrShowControls("ViewPermanentFeaturesSet", true);
                            HideOrShowControls("ViewTemporaryFeaturesSet", true);
                        }
                    }
                    else
                    {
                        _Log.Error("NoLicenseMediator :: ReadAsync : ReadResponse Result collection is NULL");
                        return;
                    }
                }
                );
        }

        /// <summary>
        /// To hide or show controls
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="value">value</param>
        private void HideOrShowControls(string name, bool value)
        {
            if (_DeviceWidget == null)
            {
                _Log.Error("NoLicenseMediator :: HideOrShowControls : verification value is NULL");
                return;
            }
            // A name not found among the widget's controls is logged and ignored, so one missing
            // control does not stop the other visibility calls made from the callback.
            IControl control = _DeviceWidget.GetControl(name);
            if (control == null)
            {
                _Log.Error("NoLicenseMediator :: HideOrShowControls : verification value is NULL ");
                return;
            }
            // Both branches assign value directly, so the control ends up visible exactly when
            // value is true.
            if (value == true)
            {
                control.Visible = value;
            }
            else
            {
                control.Visible = value;
            }
        }
    }
}
