/*
 * Enables or disables the TotalResetOption item and shows or hides the TotalizerReset control
 * according to the device item WorldAreaCode. Every device value change, whichever item changed,
 * triggers a fresh asynchronous read of WorldAreaCode. The read callback applies the result
 * through DisableItem or EnableItem and HideOrShowLabel. A failure at any stage is logged and
 * leaves the widget unchanged.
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
    /// Global Mediator for the CustodyTransfer  and ResetOption edit control
    /// </summary>
    internal class CustodyTransferMediator : WidgetMediatorBase
    {
        #region Constructors

        public CustodyTransferMediator(string name, UI.IWidgetController dataConfiguration, Common.WidgetDefinition widgetDefinition,
                                      Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
           _Log = logger;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Device Value Changed event for Custody Transfer Mediator
        /// </summary>
        public override void DeviceValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Runs on every device change, not only on WorldAreaCode, so one read is issued per
            // change event.
            CustodyTransferMethod();
        }

        /// <summary>
        /// Custody Trasnfer Method for enable or disable of custody transfer based on value.
        /// </summary>
        private void CustodyTransferMethod()
        {
            // Without a widget there is no AsyncIO to read through, so the condition is logged and
            // nothing is read.
            if (_DeviceWidget == null)
            {
                _Log.Error("CustodyTransferMediator :: CustodyTransferMethod : DeviceWidget is Null");
                return;
            }
            Data.ItemCollection itemCol = new Data.ItemCollection();
            itemCol.Add(new Data.Item("WorldAreaCode"));

            _DeviceWidget.AsyncIO.ReadAsync(new Common.OperationContext { Priority = Common.OperationPriority.Normal, SessionID = _DeviceWidget.SessionID },
            itemCol,
            (Client.ReadResponse readResponse) =>
            {
                // An empty result collection is handled the same as a missing response and logged.
                if (_DeviceWidget != null && readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Count > 0)
                {
                    if (Common.StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("WorldAreaCode")
                        && readResponse.ResultCollection["WorldAreaCode"].Value != null)
                    {
                        // A WorldAreaCode of 0 disables TotalResetOption and makes TotalizerReset
                        // visible; any other value, for example 1, enables the option and hides
                        // the control.
                        if (Convert.ToInt16(readResponse.ResultCollection["WorldAreaCode"].Value) == 0)
                        {
                            _DeviceWidget.DisableItem("TotalResetOption");
                            HideOrShowLabel("TotalizerReset", true);
                        }
                        else
                        {
                            _DeviceWidget.EnableItem("TotalResetOption");
                            HideOrShowLabel("TotalizerReset", false);
                        }
                    }
                    else
                    {
                        // Reached for a bad status and also for a missing or null WorldAreaCode,
                        // though the message mentions only the status.
                        _Log.Error("CustodyTransferMediator :: CustodyTransferMethod : StatusCode is Bad");
                    }
                }
                else
                {
                    _Log.Error("CustodyTransferMediator :: CustodyTransferMethod : DeviceWidget or Readresponse is Null");
                }
            });
        }

        /// <summary>
        /// Hiding or showing label based on status
        /// </summary>
        private void HideOrShowLabel(string name, bool status)
        {
            // An empty control name is logged under the same message as a null widget.
            if (_DeviceWidget == null || string.IsNullOrEmpty(name))
            {
                _Log.Error("CustodyTransferMediator :: HideOrShowLabel : DeviceWidget is Null");
                return;
            }
            
            UI.IControl customLabel = _DeviceWidget.GetControl(name);
            
            if (customLabel == null)
            {
                _Log.Error("CustodyTransferMediator :: HideOrShowLabel :verification value is NULL");
                return;
            }
            // Both branches assign status directly, so Visible always ends up equal to status.
            if (status)
            {
                customLabel.Visible = status;
            }
            else
            {
                customLabel.Visible = status;
            }
        }


        #endregion Methods
    }
}
