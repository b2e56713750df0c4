/*
 * Fixes the device's primary milliamp output to a user-entered value, or releases it, depending on
 * the operation definition's value. For a fix, it first rejects invalid pending entries. It then
 * asks TrimHelper about loop current and, through nested callbacks, sends the SetOutputTo value
 * with FixUnFixPrimaryMA. The return value of Execute never reflects what those callbacks report.
 */
using System;
using System.Windows;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.DTMOrion;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    internal class FixUnfixMilliamp1Operation : SOLRELIO.DeviceUI.OperationBase,SOLRELIO.Common.IOperation
    {
        /// <summary>
        /// Kept alongside the base members so the callbacks below can read and clear the
        /// SetOutputTo item and reach its parent window.
        /// </summary>
        IWidgetController _Controller;
        TrimHelper _TrimHelper;

        /// <summary>
        /// Constructor for FixUnfixMilliamp1Operation
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="logger"></param>
        public FixUnfixMilliamp1Operation(IWidgetController controller, ILogger logger)
            : base(controller, logger)
        {
            //saving new instance of trim helper class
            _TrimHelper = new TrimHelper(controller, logger);

            //saving controller for future use
            _Controller = controller;
        }

        /// <summary>
        /// Execute Fixing and Unfixing operation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // This is the only path that returns false; every other path returns true, even when
            // nothing is sent to the device.
            if (_TrimHelper == null)
            {
                //if trim helper instance is null, then return
                return false;
            }

            // With no device there is nothing to fix or release, and this is still reported as
            // success.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                //if device widget is null or device is null
                return true;
            }

            string opValue = OperationDefinition.Value;

            // Any value other than the two cases skips the switch and returns true without doing
            // anything.
            switch (opValue)
            {
                case "FixmA1Operation":
                    {
                        //If invalid hot items exist, warning message box is displayed
                        if (_DeviceWidget.IsInValidHotItemsExist())
                        {
                            // Shows a warning and returns without contacting the device, so no fix
                            // is attempted while invalid entries exist.
                            _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                                SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1);

                            //Set Focus to Main App instead of Widget.
                            if (_DeviceWidget.ParentWindow != null)
                            {
                                IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWnd);
                            }

                            return true;
                        }

                        // The callback argument goes through Convert.ToBoolean, which also turns a
                        // null argument into false. With false, the pending SetOutputTo entry is
                        // discarded and the LoopCurrentFixed message is shown instead of fixing.
                        _TrimHelper.IsLoopCurrentEnabled((loopCallback) =>
                        {
                            if (Convert.ToBoolean(loopCallback) == false)
                            {
                                _Controller.ClearHotItem("SetOutputTo");

                                Device.ShowUserDialog("LoopCurrentFixed", "res_mAOutput1Trim",
                                    SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button1);

                                //Set Focus to Main App instead of Widget.
                                if (_Controller.ParentWindow != null)
                                {
                                    IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(hWnd);
                                }
                            }
                            else
                            {
                                // If the item or its value is null, nothing is sent and no message
                                // is shown.
                                DataItem fixValue = _Controller.GetItem("SetOutputTo");
                                if (fixValue != null && fixValue.Value != null)
                                {
                                    _TrimHelper.FixUnFixPrimaryMA(fixValue.Value, (fixresult) =>
                                    {
                                        // On failure the item stays hot, so the user's entry is
                                        // kept for another attempt.
                                        if (fixresult)
                                        {
                                            fixValue.SetValue(fixValue.Value);
                                            _Controller.ClearHotItem("SetOutputTo");
                                        }
                                    });
                                }
                            }
                        });
                    }
                    break;
                case "UnFixmA1Operation":
                    {
                        // Releasing passes 0 as the value, and the empty callback means a failed
                        // release goes unreported.
                        _TrimHelper.FixUnFixPrimaryMA(0, (fixresult) =>
                        {
                        });
                    }
                    break;
            }

            return true;
        }
    }
}
