/*
 * Disables the WATERREFTEMP and WATERREFDENS controls when subscription starts, if the device item
 * EnhancedDensityMode holds 1, 3, 5 or 7. The value is fetched with a single asynchronous read,
 * and the decision is made in its callback. Nothing here re-enables the controls or reacts to
 * later changes of the mode.
 */
using System;
using Client = SOLRELIO.Client;
using Common = SOLRELIO.Common;
using Data = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using Util = SOLRELIO.Util;
using System.Diagnostics.CodeAnalysis;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Global Mediator for the DeriveVariable Enable and Disable for Edit control
    /// </summary>
    internal class DeriveVariableMediator : WidgetMediatorBase
    {
        #region Constructors
   
        public DeriveVariableMediator(string name, UI.IWidgetController dataConfiguration, Common.WidgetDefinition widgetDefinition,
                                      Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructors

        /// <summary>
        /// Initialize subscription event for DeriveVariable visibility
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Runs after the base setup, so the check happens once per subscription.
            EnableOrDisable();
        }

        /// <summary>
        /// Enable or disbale PODs based on values
        /// </summary>
        private void EnableOrDisable()
        {
            _Log.Debug(string.Format("DeriveVariableMediator Mediator"));
            // Without a device the read is skipped and the controls keep whatever state they
            // already had.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            Data.ItemCollection itemCol = new Data.ItemCollection();
            itemCol.Add(new Data.Item("EnhancedDensityMode"));

            _DeviceWidget.AsyncIO.ReadAsync(new Common.OperationContext { Priority = Common.OperationPriority.Normal, SessionID = _DeviceWidget.SessionID },
            itemCol,
            (Client.ReadResponse readResponse) =>
            {
                // The callback can run after the widget or device has been cleared, so both are
                // checked again.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }
                // A bad status or missing collection leaves the controls untouched.
                if (readResponse != null && readResponse.ResultCollection != null && Common.StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection.Contains("EnhancedDensityMode") || readResponse.ResultCollection.Contains("EnhancedDensityMode"))
                    {
                        object densityMode = readResponse.ResultCollection["EnhancedDensityMode"].Value;
                        if (densityMode != null)
                        {
                            // Only these four values disable the controls; a mode of 0 or 2, for
                            // example, leaves both as they were.
                            if (Convert.ToInt16(densityMode) == 1 || Convert.ToInt16(densityMode) == 3 || Convert.ToInt16(densityMode) == 5 || Convert.ToInt16(densityMode) == 7 )
                            {
                                UI.IControl waterRefTemp = _DeviceWidget.GetControl("WATERREFTEMP");
                                UI.IControl waterRefDens = _DeviceWidget.GetControl("WATERREFDENS");

                                // Both controls must be found; if either is missing, neither is
                                // disabled.
                                if (waterRefTemp != null && waterRefDens != null)
                                {
                                    waterRefTemp.Enabled = waterRefDens.Enabled = false;
                                }
                            }
                        }
                    }
                }
            });
        }
    }
}
