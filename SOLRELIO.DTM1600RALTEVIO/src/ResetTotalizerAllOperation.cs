/*
 * Resets one of seven device totalizers, chosen by the operation definition's name, after the
 * operator confirms. Execute first validates the operation, widget, widget device and resource
 * provider. It then builds a default prompt from the totalizer's display name and synchronously
 * reads that totalizer's source configuration. When the "IsAPIEnabled" feature is on and the
 * source is 0, 5 or 16, it swaps the prompt for a warning text. A Yes on the dialog writes a
 * single boolean reset set point. Unknown names or failed checks return false without a dialog.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ResetTotalizerAllOperation : OperationBase ,SOLRELIO.Common.IOperation
    {
        #region Constructor
        public ResetTotalizerAllOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }
        #endregion Constructor
        #region Private Methods

        /// <summary>
        /// Returns true only when the operator confirms and the write reports a non-error status.
        /// </summary>
        public bool Execute()
        {

            // Stays false unless the device write runs and its status is not an error, so every
            // early return means failure.
            bool mReturn = false;
		
            //verify base operation type, widget, device, resourceprovider are not  null
            if ((OperationDefinition == null) || (_DeviceWidget == null) ||
               (_DeviceWidget.Device == null) || (_DeviceWidget.ResourceProvider == null))
            {
                // The check above tests _DeviceWidget.Device, while the dialog and write further
                // down go through Device.
                _Log.Error("ResetTotalizerAllOperation :: Execute : Verfification is failed");
                return mReturn;
            }

            SOLRELIOMessageBoxResults userConfirmResult = SOLRELIOMessageBoxResults.No; 
            string message = string.Empty;
            ItemValueCollection setPoints = new ItemValueCollection();

            // Every branch follows the same four steps. It formats the default prompt, reads that
            // totalizer's source setting, possibly replaces the prompt with a warning, and queues
            // the totalizer's reset set point.
            if (OperationDefinition.Name == "ResetTotalizer1Operation")
            {

                // The default prompt uses the shared "ResetTotalOperation" pattern with the
                // display-name resource of totalizer 1 as its argument.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer1"));
                // Only the one source item is read, so the results can contain at most this key.
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer1SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                // A synchronous read at priority 1 that happens before the dialog is shown. Its
                // diagnostics are not examined.
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);
                int SourceVar = -1;

                // Every condition must hold before the source value is used: results present,
                // non-empty, keyed by this item, and a non-null value. Otherwise the default
                // prompt stays as it is and the reset still goes ahead.
                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer1SourceConfig") && SourceResults["Totalizer1SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    // The value is parsed from its string form. If parsing fails, TryParse sets
                    // SourceVar to 0, which matches the first case below.
                    Int32.TryParse(SourceResults["Totalizer1SourceConfig"].Value.ToString(), out SourceVar);


                    // The source value only matters when the device reports the "IsAPIEnabled"
                    // feature. Without it, the default prompt is always used.
                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        // Trace: a read value of "5" with the feature enabled gives SourceVar 5,
                        // so the warning text replaces the prompt. A value of "3" hits default and
                        // keeps the formatted totalizer prompt.
                        switch (SourceVar)
                        {
                            // The three labels are stacked with no statements between them, so 0,
                            // 5 and 16 all share one body.
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                // The warning text is taken as is and not formatted with a
                                // totalizer name, so it reads the same for all seven totalizers.
                                break;

                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }
                // The reset set point is queued whatever the read returned. The read only decides
                // which text the operator sees.
                setPoints.Add(new ItemValue("ResetConfigTotalizer1", true));

            }
            else if (OperationDefinition.Name == "ResetTotalizer2Operation")
            {

                // Same pattern as totalizer 1, with this branch's own display-name resource for
                // the prompt.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer2"));
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer2SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                // Reads Totalizer2SourceConfig synchronously at priority 1, so the dialog waits
                // for this read to complete.
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);

                int SourceVar = -1;

                // If the read result fails any of these checks, the default totalizer 2 prompt is
                // kept.
                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer2SourceConfig") && SourceResults["Totalizer2SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    Int32.TryParse(SourceResults["Totalizer2SourceConfig"].Value.ToString(), out SourceVar);

                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        switch (SourceVar)
                        {
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                break;

                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }

                // The reset flag for totalizer 2 is added after the prompt has been decided,
                // whether or not the read succeeded.
                setPoints.Add(new ItemValue("ResetConfigTotalizer2", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer3Operation")
            {
                // Totalizer 3 repeats the read-then-warn sequence using its own resource and item
                // names.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer3"));
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer3SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);

                int SourceVar = -1;

                // Source value 0, 5 or 16 from Totalizer3SourceConfig, with the feature enabled,
                // swaps in the warning text.
                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer3SourceConfig") && SourceResults["Totalizer3SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    Int32.TryParse(SourceResults["Totalizer3SourceConfig"].Value.ToString(), out SourceVar);

                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        switch (SourceVar)
                        {
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                break;

                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }
                setPoints.Add(new ItemValue("ResetConfigTotalizer3", true));

            }
            else if (OperationDefinition.Name == "ResetTotalizer4Operation")
            {
                // Totalizer 4 follows the same sequence: default prompt, source read, optional
                // warning, reset flag.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer4"));
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer4SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);

                int SourceVar = -1;

                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer4SourceConfig") && SourceResults["Totalizer4SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    // An unparsable value here becomes 0 and so also triggers the warning when the
                    // feature is enabled.
                    Int32.TryParse(SourceResults["Totalizer4SourceConfig"].Value.ToString(), out SourceVar);

                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        switch (SourceVar)
                        {
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                break;

                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }
                setPoints.Add(new ItemValue("ResetConfigTotalizer4", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer5Operation")
            {
                // Totalizer 5 uses Totalizer5SourceConfig and, on confirmation, writes
                // ResetConfigTotalizer5.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer5"));
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer5SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);

                int SourceVar = -1;

                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer5SourceConfig") && SourceResults["Totalizer5SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    Int32.TryParse(SourceResults["Totalizer5SourceConfig"].Value.ToString(), out SourceVar);

                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        switch (SourceVar)
                        {
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                break;

                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }
                setPoints.Add(new ItemValue("ResetConfigTotalizer5", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer6Operation")
            {
                // Totalizer 6 uses Totalizer6SourceConfig and, on confirmation, writes
                // ResetConfigTotalizer6.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer6"));
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer6SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);

                int SourceVar = -1;

                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer6SourceConfig") && SourceResults["Totalizer6SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    Int32.TryParse(SourceResults["Totalizer6SourceConfig"].Value.ToString(), out SourceVar);

                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        switch (SourceVar)
                        {
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                break;
                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }
                setPoints.Add(new ItemValue("ResetConfigTotalizer6", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer7Operation")
            {
                // Totalizer 7 is the last recognized name. Anything else falls through to the else
                // below.
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer7"));
                ItemCollection SourceItemCollection = new ItemCollection
                {
                    new Item("Totalizer7SourceConfig")
                };
                DiagnosticInfoCollection diagnostics;
                var SourceResults = _DeviceWidget.Device.ReadSync(new OperationContext() { Priority = 1 }, SourceItemCollection, out diagnostics);

                int SourceVar = -1;

                if (SourceResults != null && SourceResults.Count > 0 && SourceResults.Contains("Totalizer7SourceConfig") && SourceResults["Totalizer7SourceConfig"].Value != null && _DeviceWidget != null && _DeviceWidget.Device != null && Device != null)
                {
                    Int32.TryParse(SourceResults["Totalizer7SourceConfig"].Value.ToString(), out SourceVar);

                    if( Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        switch (SourceVar)
                        {
                            case 0://PV Uncompsated
                            case 5:
                                //PV Comp
                            case 16:
                                //PV NTV
                                message = _DeviceWidget.ResourceProvider.GetString("res_TotalizersWarningMessage");
                                break;

                            default:
                                //Nothing to do
                                break;
                        }

                    }
                }
                setPoints.Add(new ItemValue("ResetConfigTotalizer7", true));
            }
            else
            {
                // An unrecognized operation name performs no read, shows no dialog and writes
                // nothing.
                return mReturn;
            }

            // The Yes/No dialog defaults to the second button, so the reset needs an explicit Yes.
            userConfirmResult = Device.ShowUserDialog(message,
                _DeviceWidget.ResourceProvider.GetString("reset"),
                SOLRELIOMessageBoxButtons.YesNo,
                MessageBoxImage.Asterisk,
                SOLRELIOMessageBoxDefaultButton.Button_2,
                true);

            // The parent window is brought back to the foreground after the dialog for both
            // answers.
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(windowHandle);
            }
            if (userConfirmResult == SOLRELIOMessageBoxResults.Yes)
            {
                // An error status counts as failure.
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                // Only the overall status of the priority-1 write decides the result. Per-item
                // results and diagnostics are ignored.
                mReturn = !StatusCode.IsError(Device.Write(new OperationContext() { Priority = 1 }, setPoints, out results, out diagnostics));
            }

            return mReturn;
        }

#endregion Private Methods


    }
}
