/*
 * Decides which license summary views are visible, based on feature license flags read from the
 * device. Initialize requests a fixed set of license items asynchronously, and DeviceReadCallback
 * passes the answer to ResetButtons. AfterSubscribe passes each subscription result to the same
 * method, so both paths end in one decision. Inside ResetButtons, HasPermanentLicense scans the
 * permanent flags and deletes the matching temporary entries from the shared result collection;
 * HasTemporaryLicense is asked only afterwards, so the call order decides the outcome.
 * HideOrShowControls applies the resulting visibility to three named controls.
 */
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// This is the mediator to show or hide the licensed feature views.
    /// </summary>
    class NoLicenseMediatorV2 : WidgetMediatorBase 
    {
        /// <summary>
        /// Initializes a new instance of the NoLicenseMediatorV2 class.
        /// </summary>
        /// <param name="name">Name of this NoLicenseMediatorV2.</param>
        /// <param name="dataConfiguration">The data configuration corresponding to the NoLicenseMediatorV2.</param>
        /// <param name="widgetDefinition">The widget definition corresponding to NoLicenseMediatorV2.</param>
        /// <param name="logger">Instance of Logger.</param>
        public NoLicenseMediatorV2(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #region Public Methods

        /// <summary>
        /// This method is used to initialize the controls.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The two license code items are only checked in ResetButtons for presence and a
            // non-null value; their values are not read further. The remaining names come in
            // pairs: a permanent flag and a T_ prefixed temporary flag for the same feature.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("FeatureKeyCodePermanentLicense"));
            itemCollection.Add(new Item("FeatureKeyCodeLicense"));

            itemCollection.Add(new Item("APIReferral"));
            itemCollection.Add(new Item("CM"));
            itemCollection.Add(new Item("Batcher"));
            itemCollection.Add(new Item("MeterVerify"));
            itemCollection.Add(new Item("T_APIReferral"));
            itemCollection.Add(new Item("T_CM"));
            itemCollection.Add(new Item("T_Batcher"));
            itemCollection.Add(new Item("T_MeterVerify"));

            // A permanent name added here changes the views only if HasPermanentLicense checks it;
            // likewise its T_ partner needs a check in HasTemporaryLicense.
            itemCollection.Add(new Item("SnapShotSingleLiquid"));
            itemCollection.Add(new Item("SnapShotPVRLiquid"));
            itemCollection.Add(new Item("SnapShotTMRGas"));

            itemCollection.Add(new Item("T_SnapShotSingleLiquid"));
            itemCollection.Add(new Item("T_SnapShotPVRLiquid"));
            itemCollection.Add(new Item("T_SnapShotTMRGas"));

            itemCollection.Add(new Item("APMManual"));
            itemCollection.Add(new Item("T_APMManual"));

            itemCollection.Add(new Item("ChannelB"));
            itemCollection.Add(new Item("T_ChannelB"));

            // The list is built before this check. When the widget or device is missing, nothing
            // is read and the views keep their current visibility until a subscription result
            // reaches ResetButtons.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("NoLicenseMediatorV2 :: Initialize : verification value is NULL");
                return;
            }

            // The outcome is handled in DeviceReadCallback once the read completes, not on return
            // from this call.
            _DeviceWidget.Device.ReadAsync(new OperationContext(), itemCollection, DeviceReadCallback);
        }

        /// <summary>
        /// This method is executed after subscribe.
        /// </summary>
        /// <param name="sender">The value of the sender.</param>
        /// <param name="eventArgs">The value of the eventArgs</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            // The base handler runs first. The cast below assumes every subscription event here is
            // a ResultValueItemsEventArgs; any other type throws InvalidCastException.
            base.AfterSubscribe(sender, eventArgs);

            ResetButtons(((Client.ResultValueItemsEventArgs)eventArgs).Response.ResultCollection);
        }

        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// This method is used to read device read call back.
        /// </summary>
        /// <param name="readResponse">The value of the readResponse.</param>
        private void DeviceReadCallback(Client.ReadResponse readResponse)
        {
            // A null response or null result collection is logged and leaves the views unchanged.
            if (readResponse == null || readResponse.ResultCollection == null)
            {
                _Log.Error("NoLicenseMediatorV2 :: ReadAsync : ReadResponse is NULL");
                return;
            }

            ResetButtons(readResponse.ResultCollection);
        }

        /// <summary>
        /// This method is used to show or hide the license views.
        /// </summary>
        /// <param name="result">The value of the readResponse.</param>
        private void ResetButtons(SOLRELIO.Data.ItemValueResultCollection result)
        {
            // AfterSubscribe does not check the collection before calling, so a null one can
            // arrive here; it returns without logging or changing any view.
            if (result == null)
            {
                return;
            }

            // Both license code items must be present with non-null values; otherwise no
            // visibility is changed at all.
            if (!result.Contains("FeatureKeyCodePermanentLicense") || result["FeatureKeyCodePermanentLicense"].Value == null || !result.Contains("FeatureKeyCodeLicense") || result["FeatureKeyCodeLicense"].Value == null)
            {
                _Log.Error("NoLicenseMediatorV2 :: ReadAsync : ReadResponse Result collection is NULL");
                return;
            }

            // Order matters here: HasPermanentLicense removes the T_ entries of features that hold
            // a permanent license, so HasTemporaryLicense must run after it. Example: APIReferral
            // true and T_APIReferral true, with all other flags false, gives permanent true;
            // T_APIReferral is then removed, temporary is false, and only ViewPermanentFeaturesSet
            // is shown.
            bool hasPermanentLicense = HasPermanentLicense(result);
            bool hasTemporaryLicense = HasTemporaryLicense(result);

            // NoFeaturesLicense is shown only when neither flag is set. Each features set view
            // follows its own flag, so the four branches cover every combination.
            if (hasPermanentLicense && hasTemporaryLicense)
            {
                HideOrShowControls("NoFeaturesLicense", false);
                HideOrShowControls("ViewPermanentFeaturesSet", true);
                HideOrShowControls("ViewTemporaryFeaturesSet", true);
            }
            else if (hasTemporaryLicense && !hasPermanentLicense)
            {
                HideOrShowControls("NoFeaturesLicense", false);
                HideOrShowControls("ViewPermanentFeaturesSet", false);
                HideOrShowControls("ViewTemporaryFeaturesSet", true);
            }
            else if (hasPermanentLicense && !hasTemporaryLicense)
            {
                HideOrShowControls("NoFeaturesLicense", false);
                HideOrShowControls("ViewPermanentFeaturesSet", true);
                HideOrShowControls("ViewTemporaryFeaturesSet", false);
            }
            else
            {
                HideOrShowControls("NoFeaturesLicense", true);
                HideOrShowControls("ViewPermanentFeaturesSet", false);
                HideOrShowControls("ViewTemporaryFeaturesSet", false);
            }
        }

        /// <summary>
        /// This method is used to Check if feature contains permanent license.
        /// </summary>
        /// <param name="result">The value of the result.</param>
        private bool HasPermanentLicense(SOLRELIO.Data.ItemValueResultCollection result)
        {
            // Every feature is checked even after one is found, because each true flag must also
            // remove its own temporary partner.
            bool hasPermanentLicense = false;

            // Convert.ToBoolean returns false for a null value and treats any nonzero number as
            // true. It accepts "True" or "False" strings in any case, but throws for other strings
            // such as "1", and that exception is not caught here.
            if (result.Contains("APIReferral") && System.Convert.ToBoolean(result["APIReferral"].Value))
            {
                hasPermanentLicense = true;
                // The removal changes the caller's collection, so later readers of the same result
                // no longer see this temporary entry. Any exception from Remove is discarded, so
                // the remaining features are still checked.
                try
                {
                    result.Remove("T_APIReferral");
                }
                catch (System.Exception)
                {
                }
            }

            if (result.Contains("CM") && System.Convert.ToBoolean(result["CM"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_CM");
                }
                catch (System.Exception)
                {
                }
            }

            if (result.Contains("Batcher") && System.Convert.ToBoolean(result["Batcher"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_Batcher");
                }
                catch (System.Exception)
                {
                }
            }

            if (result.Contains("MeterVerify") && System.Convert.ToBoolean(result["MeterVerify"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_MeterVerify");
                }
                catch (System.Exception)
                {
                }
            }
            if (result.Contains("SnapShotSingleLiquid") && System.Convert.ToBoolean(result["SnapShotSingleLiquid"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_SnapShotSingleLiquid");
                }
                catch (System.Exception)
                {
                }
            }
            if (result.Contains("SnapShotPVRLiquid") && System.Convert.ToBoolean(result["SnapShotPVRLiquid"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_SnapShotPVRLiquid");
                }
                catch (System.Exception)
                {
                }
            }
            if (result.Contains("SnapShotTMRGas") && System.Convert.ToBoolean(result["SnapShotTMRGas"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_SnapShotTMRGas");
                }
                catch (System.Exception)
                {
                }
            }
            if (result.Contains("APMManual") && System.Convert.ToBoolean(result["APMManual"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_APMManual");
                }
                catch (System.Exception)
                {
                }
            }
            if (result.Contains("ChannelB") && System.Convert.ToBoolean(result["ChannelB"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_ChannelB");
                }
                catch (System.Exception)
                {
                }
            }
            
            // True when at least one permanent flag converted to true, which is also exactly when
            // at least one T_ removal was attempted.
            return hasPermanentLicense;
        }

        /// <summary>
        /// This method is used to Check if feature contains temporary license.
        /// </summary>
        /// <param name="result">The value of the result.</param>
        private bool HasTemporaryLicense(SOLRELIO.Data.ItemValueResultCollection result)
        {
            // Returns at the first temporary flag that is present and true. Only entries left
            // after HasPermanentLicense count, so a temporary flag matters only for features
            // without a permanent license.
            if (result.Contains("T_APIReferral") && System.Convert.ToBoolean(result["T_APIReferral"].Value))
            {
                return true;
            }
            else if (result.Contains("T_CM") && System.Convert.ToBoolean(result["T_CM"].Value))
            {
                return true;
            }
            else if (result.Contains("T_Batcher") && System.Convert.ToBoolean(result["T_Batcher"].Value))
            {
                return true;
            }
            else if (result.Contains("T_MeterVerify") && System.Convert.ToBoolean(result["T_MeterVerify"].Value))
            {
                return true;
            }
            else if (result.Contains("T_SnapShotSingleLiquid") && System.Convert.ToBoolean(result["T_SnapShotSingleLiquid"].Value))
            {
                return true;
            }
            else if (result.Contains("T_SnapShotPVRLiquid") && System.Convert.ToBoolean(result["T_SnapShotPVRLiquid"].Value))
            {
                return true;
            }
            else if (result.Contains("T_SnapShotTMRGas") && System.Convert.ToBoolean(result["T_SnapShotTMRGas"].Value))
            {
                return true;
            }
            else if (result.Contains("T_APMManual") && System.Convert.ToBoolean(result["T_APMManual"].Value))
            {
                return true;
            }
            else if (result.Contains("T_ChannelB") && System.Convert.ToBoolean(result["T_ChannelB"].Value))
            {
                return true;
            }
            else
            {
                // Reached when every remaining T_ entry is missing or converts to false.
                return false;
            }
        }

        /// <summary>
        /// This method is used to Hide or Show Controls.
        /// </summary>
        /// <param name="name">The value of the name.</param>
        /// <param name="value">The value of the value.</param>
        private void HideOrShowControls(string name, bool value)
        {
            // A missing widget or control is logged and skipped for this name only; ResetButtons
            // still applies the other names.
            if (_DeviceWidget == null)
            {
                _Log.Error("NoLicenseMediatorV2 :: HideOrShowControls : verification value is NULL");
                return;
            }

            IControl control = null;

            control = _DeviceWidget.GetControl(name);

            if (control == null)
            {
                _Log.Error("NoLicenseMediatorV2 :: HideOrShowControls : verification value is NULL ");
                return;
            }

            control.Visible = value;
        }

        #endregion // Private Methods
    }
}
