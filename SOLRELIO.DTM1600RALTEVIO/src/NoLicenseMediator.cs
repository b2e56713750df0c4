/*
 * Decides which license panel a device widget shows from feature flags read from the meter.
 * Initialize reads a fixed list of twenty items: the two feature key codes, the permanent feature
 * flags and their T_ temporary counterparts. AfterSubscribe passes each subscription update
 * through the same ResetButtons logic. ResetButtons first calls HasPermanentLicense, which also
 * strips the T_ entries of permanently licensed features from the result collection. It then calls
 * HasTemporaryLicense and shows or hides the NoFeaturesLicense, ViewPermanentFeaturesSet and
 * ViewTemporaryFeaturesSet controls to match.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Collections.Generic;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// class for no license mediator
    /// </summary>
    class NoLicenseMediator : WidgetMediatorBase
    {
        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">mediator name :: From M_DTM1600RALTEVIO.xml</param>
        /// <param name="dataConfiguration">controller for data handler</param>
        /// <param name="widgetDefinition">widget definition</param>
        /// <param name="logger">log file</param>
        public NoLicenseMediator(String name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion

        #region methods
        /// <summary>
        /// initializing data reading : Read item to fetch license, parse result and show or hide buttons
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Each feature has a permanent flag (e.g. CM) and a temporary flag with a T_ prefix
            // (T_CM); HasPermanentLicense and HasTemporaryLicense rely on this pairing of names.
            ItemCollection tagsList = new ItemCollection();
            tagsList.Add(new Item("FeatureKeyCodePermanentLicense"));
            tagsList.Add(new Item("FeatureKeyCodeLicense"));
            tagsList.Add(new Item("APIReferral"));
            tagsList.Add(new Item("CM"));
            tagsList.Add(new Item("Batcher"));
            tagsList.Add(new Item("MeterVerify"));
            tagsList.Add(new Item("T_APIReferral"));
            tagsList.Add(new Item("T_CM"));
            tagsList.Add(new Item("T_Batcher"));
            tagsList.Add(new Item("T_MeterVerify"));
            tagsList.Add(new Item("SnapShotSingleLiquid"));
            tagsList.Add(new Item("SnapShotPVRLiquid"));
            tagsList.Add(new Item("SnapShotTMRGas"));
            tagsList.Add(new Item("T_SnapShotSingleLiquid"));
            tagsList.Add(new Item("T_SnapShotPVRLiquid"));
            tagsList.Add(new Item("T_SnapShotTMRGas"));
            tagsList.Add(new Item("ChannelB"));
            tagsList.Add(new Item("T_ChannelB"));
            tagsList.Add(new Item("GasLinearization"));
            tagsList.Add(new Item("T_GasLinearization"));
            // The check comes after the list is built; with no widget or device the read is never
            // started and the controls keep their current visibility.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("NoLicenseMediator :: Initialize : verification value is NULL");
                return;
            }
            // The result arrives asynchronously; a null response or null result collection is
            // logged and ignored.
            _DeviceWidget.Device.ReadAsync(new OperationContext(), tagsList, (ReadResponse readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("NoLicenseMediator :: ReadAsync : ReadResponse is NULL");
                    return;
                }
                ResetButtons(readResponse.ResultCollection);
            });
        }

        /// <summary>
        /// Read result collection after subscription
        /// </summary>
        /// <param name="sender">reference object</param>
        /// <param name="eventArgs">event argument</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Each subscription update is evaluated afresh, so the visible panels follow changes
            // in the flags; the cast assumes the event carries result values.
            ResetButtons(((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection);
        }

        #region supporting methods
        /// <summary>
        /// Parse result collection and update screen
        /// </summary>
        /// <param name="result">result collection from meter</param>
        private void ResetButtons(ItemValueResultCollection result)
        {
            // A null result leaves control visibility unchanged.
            if (result == null)
            {
                return;
            }
            // Both feature key code items must be present and non-null before any flag is
            // evaluated; their values themselves do not enter the decision.
            if (!result.Contains("FeatureKeyCodePermanentLicense") || result["FeatureKeyCodePermanentLicense"].Value == null
            || !result.Contains("FeatureKeyCodeLicense") || result["FeatureKeyCodeLicense"].Value == null)
            {
                _Log.Error("NoLicenseMediator :: ReadAsync : ReadResponse Result collection is NULL");
                return;
            }
            // HasPermanentLicense must run first because it removes the T_ entries of permanently
            // licensed features from result, and HasTemporaryLicense then reads the reduced
            // collection. Example: with CM and T_CM both true and nothing else set, T_CM is
            // removed, the temporary check is false, and only ViewPermanentFeaturesSet is shown.
            bool hasPermanentLicense = HasPermanentLicense(result);
            bool hasTemproraryLicense = HasTemporaryLicense(result);
            // Exactly one of the four branches runs, so NoFeaturesLicense is shown only when
            // neither license kind is found, and each view set is shown exactly when its kind is
            // found.
            if (hasPermanentLicense && hasTemproraryLicense)
            {
                HideOrShowControls("NoFeaturesLicense", false);
                HideOrShowControls("ViewPermanentFeaturesSet", true);
                HideOrShowControls("ViewTemporaryFeaturesSet", true);
            }
            else if (hasTemproraryLicense && !hasPermanentLicense)
            {
                HideOrShowControls("NoFeaturesLicense", false);
                HideOrShowControls("ViewPermanentFeaturesSet", false);
                HideOrShowControls("ViewTemporaryFeaturesSet", true);
            }
            else if (hasPermanentLicense && !hasTemproraryLicense)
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
        /// check for Permanent license
        /// </summary>
        /// <param name="result">result collection from meter</param>
        private bool HasPermanentLicense(ItemValueResultCollection result)
        {
            // Starts false and becomes true on any set permanent flag; every flag is still visited
            // so that each matching T_ entry gets removed.
            bool hasPermanentLicense = false;
            // Convert.ToBoolean turns a null value into false, so a flag without a value counts as
            // not licensed.
            if (result.Contains("APIReferral") && Convert.ToBoolean(result["APIReferral"].Value))
            {
                hasPermanentLicense = true;
                // Any exception from removing the temporary counterpart is swallowed, so the
                // remaining flags are still checked.
                try
                {
                    result.Remove("T_APIReferral");
                }
                catch (Exception) { }
            }
            if (result.Contains("CM") && Convert.ToBoolean(result["CM"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_CM");
                }
                catch (Exception) { }
            }
            if (result.Contains("Batcher") && Convert.ToBoolean(result["Batcher"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_Batcher");
                }
                catch (Exception) { }
            }
            if (result.Contains("MeterVerify") && Convert.ToBoolean(result["MeterVerify"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_MeterVerify");
                }
                catch (Exception) { }
            }
            if (result.Contains("SnapShotSingleLiquid") && Convert.ToBoolean(result["SnapShotSingleLiquid"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_SnapShotSingleLiquid");
                }
                catch (Exception) { }
            }
            if (result.Contains("SnapShotPVRLiquid") && Convert.ToBoolean(result["SnapShotPVRLiquid"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_SnapShotPVRLiquid");
                }
                catch (Exception) { }
            }
            if (result.Contains("SnapShotTMRGas") && Convert.ToBoolean(result["SnapShotTMRGas"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_SnapShotTMRGas");
                }
                catch (Exception) { }
            }
            if (result.Contains("ChannelB") && Convert.ToBoolean(result["ChannelB"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_ChannelB");
                }
                catch (Exception) { }
            }
            if (result.Contains("GasLinearization") && Convert.ToBoolean(result["GasLinearization"].Value))
            {
                hasPermanentLicense = true;
                try
                {
                    result.Remove("T_GasLinearization");
                }
                catch (Exception) { }
            }
            return hasPermanentLicense;
        }

        /// <summary>
        /// check for Temporary license
        /// </summary>
        /// <param name="result">result collection from meter</param>
        private bool HasTemporaryLicense(ItemValueResultCollection result)
        {
            // Returns on the first set temporary flag; entries removed by HasPermanentLicense are
            // absent here and count as not set.
            if (result.Contains("T_APIReferral") && Convert.ToBoolean(result["T_APIReferral"].Value))
            {
                return true;
            }
            if (result.Contains("T_CM") && Convert.ToBoolean(result["T_CM"].Value))
            {
                return true;
            }
            if (result.Contains("T_Batcher") && Convert.ToBoolean(result["T_Batcher"].Value))
            {
                return true;
            }
            if (result.Contains("T_MeterVerify") && Convert.ToBoolean(result["T_MeterVerify"].Value))
            {
                return true;
            }
            if (result.Contains("T_SnapShotSingleLiquid") && Convert.ToBoolean(result["T_SnapShotSingleLiquid"].Value))
            {
                return true;
            }
            if (result.Contains("T_SnapShotPVRLiquid") && Convert.ToBoolean(result["T_SnapShotPVRLiquid"].Value))
            {
                return true;
            }
            if (result.Contains("T_SnapShotTMRGas") && Convert.ToBoolean(result["T_SnapShotTMRGas"].Value))
            {
                return true;
            }
            if (result.Contains("T_ChannelB") && Convert.ToBoolean(result["T_ChannelB"].Value))
            {
                return true;
            }
            if (result.Contains("T_GasLinearization") && Convert.ToBoolean(result["T_GasLinearization"].Value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// set visible property of particular control
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="value">visible property</param>
        private void HideOrShowControls(string name, bool value)
        {
            // A missing widget or control is logged and skipped, so one absent control does not
            // stop ResetButtons from updating the others.
            if (_DeviceWidget == null)
            {
                _Log.Error("NoLicenseMediator :: HideOrShowControls : verification value is NULL");
                return;
            }
            IControl control = _DeviceWidget.GetControl(name);
            if (control == null)
            {
                _Log.Error("NoLicenseMediator :: HideOrShowControls : verification value is NULL ");
                return;
            }
            control.Visible = value;
        }
        #endregion

        #endregion
    }
}
