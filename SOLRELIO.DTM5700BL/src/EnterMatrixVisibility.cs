/*
 * Makes parts of the matrix-entry widget read-only when subscription starts, based on
 * EnableLockedEDCurves and EnhancedDensityMode, which are read from the device together. A
 * locked-curves value of 1 disables the configure layout, and a density mode of 2 disables the
 * second layout. The two tests are independent, so both can apply at once. Nothing here re-enables
 * either layout.
 */
using System;
using Client = SOLRELIO.Client;
using Common = SOLRELIO.Common;
using Data = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using Util = SOLRELIO.Util;
using SOLRELIO.DeviceUI.Mediators;
using System.Diagnostics.CodeAnalysis;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Global Mediator for the EnterMatrix Enable and Disable for Edit control
    /// </summary>
    internal class EnterMatrixVisibility : WidgetMediatorBase
    {
        #region Constructors

        public EnterMatrixVisibility(string name, UI.IWidgetController dataConfiguration, Common.WidgetDefinition widgetDefinition,
                                      Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructors

        #region Methods
       
        /// <summary>
        /// Initialize subscription event for EnterMatrix visibility
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Called after the base setup, so it runs once per subscription.
            EnableOrDisable();
        }

        /// <summary>
        /// Enable or disable PODs based on values
        /// </summary>
        private void EnableOrDisable()
        {
            _Log.Debug(string.Format("EnterMatrixVisibility mediator"));
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            Data.ItemCollection itemCol = new Data.ItemCollection();
            itemCol.Add(new Data.Item("EnableLockedEDCurves"));
            // Both items go into one read so a single callback sees both values.
            itemCol.Add(new Data.Item("EnhancedDensityMode"));
            _DeviceWidget.AsyncIO.ReadAsync(new Common.OperationContext { Priority = Common.OperationPriority.Normal, SessionID = _DeviceWidget.SessionID },
            itemCol,
            (Client.ReadResponse readResponse) =>
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }
                // A bad status skips all changes, even if one of the two items was returned.
                if (readResponse != null && readResponse.ResultCollection != null && Common.StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection.Contains("EnableLockedEDCurves") || readResponse.ResultCollection.Contains("EnhancedDensityMode"))
                    {
                        // An item absent from the results becomes null instead of being looked up.
                        object lockedCurves = readResponse.ResultCollection.Contains("EnableLockedEDCurves") ? readResponse.ResultCollection["EnableLockedEDCurves"].Value : null;
                        object densityMode = readResponse.ResultCollection.Contains("EnhancedDensityMode") ? readResponse.ResultCollection["EnhancedDensityMode"].Value : null;
                        // Proceeds if at least one condition holds. For example, lockedCurves 0
                        // with densityMode 2 passes here, and then only layout2Layout is disabled
                        // below.
                        if ((lockedCurves != null && Convert.ToInt16(lockedCurves) == 1) || (densityMode != null && Convert.ToInt16(densityMode) == 2))
                        {
                            UI.IControl configureLayout = _DeviceWidget.GetControl("EnterMatrixDataWidgetConfigureLayout");
                            UI.IControl layout2Layout = _DeviceWidget.GetControl("EnterMatrixLayout2Layout");

                            // Each condition is tested again on its own. Convert.ToInt16 turns a
                            // null value into 0, so a missing item never matches 1 or 2.
                            if (configureLayout != null && (Convert.ToInt16(lockedCurves) == 1))
                            {
                                configureLayout.Enabled = false;
                                _Log.Debug("Fluid Density at Specified Temperature and Concentration Table is Read Only");
                            }
                            if (layout2Layout != null && (Convert.ToInt16(densityMode) == 2))
                            {
                                layout2Layout.Enabled = false;
                                _Log.Debug("Fluid Density at Reference Temperature and Specified Concentration");
                            }
                            
                        }
                    }
                }
            });
        }
        #endregion Methods
    }
}
