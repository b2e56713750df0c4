namespace SOLRELIO.OrionSGMBL
{
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.Util;
    using SOLRELIO.UI;

    using System.Windows;
using SOLRELIO.DTMOrion;
using SOLRELIO.DTM;

    /// <summary>
    /// Class for the fix unfix milliAmp2 operation for the OrionELVABEX.
    /// </summary>
    class FixUnfixMilliamp2Operation : OperationBase
    {
        /// <summary>
        /// An instance of the widget controller for the command being executed.
        /// </summary>
        private IWidgetController _Controller;

        // Controls the performance of certain operations
        private TrimHelper _TrimHelper = null;

        /// <summary>
        /// Both fields hold the same controller, so the callback below can reach it after Execute
        /// has returned.
        /// </summary>
        public FixUnfixMilliamp2Operation(IWidgetController controller, ILogger logger) : base(controller, logger)
        {
            // Trim helper class is initialized for fix unfix operation
            _TrimHelper = new TrimHelper(controller, logger);
            _Controller = controller;
        }

        /// <summary>
        /// Performs the fix/ unfix operation based on input.
        /// </summary>
        /// <returns>true if this operation is successful otherwise false.</returns>
        public bool Execute()
        {
            // If TrimHelper instance is null, trim handler commands should not be persisted and return false.
            if (_TrimHelper == null)
            {
                return false;
            }

            // If not in online mode, we will skip any further code below to persist the scripts
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return true;
            }

            // Get Command name
            string commandName = OperationDefinition.Value;

            switch (commandName)
            {
                case "FixmA1Operation":
                    // Check if hot item exists or not. 
                    // If exists, Inform the user & not perform fixing operation.
                    if (_DeviceWidget.IsInValidHotItemsExist())
                    {
                        // The dialog is raised through the device, and the parent window is then
                        // brought back to the foreground so focus returns to the tool.
                        _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);

                        if (_DeviceWidget.ParentWindow != null)
                        {
                            var windowHandle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                        // Returns true even though nothing was fixed, so the caller treats the
                        // warning as a handled outcome rather than a failure.
                        return true;
                    }

                    DataItem fixValue = this._Controller.GetItem("SetOutputTo");
                    if (fixValue == null || fixValue.Value == null)
                    {
                        // With no value to fix to, no device call is made, yet Execute still
                        // returns true.
                        break;
                    }

                    this._TrimHelper.FixUnfixSecondaryMA(fixValue.Value, (fixResult) =>
                    {
                        if (fixResult)
                        {
                            // Runs only once the device accepts the value; writing the value back
                            // confirms it, and clearing the hot item drops it from the pending
                            // edits.
                            fixValue.SetValue(fixValue.Value);
                            _Controller.ClearHotItem("SetOutputTo");
                        }
                    });
                    break;
                case "UnFixmA1Operation":
                    // Zero is the value passed to release the fixed output; the result is ignored,
                    // so a failed release goes unreported.
                    this._TrimHelper.FixUnfixSecondaryMA(0, (fixResult) =>
                    {
                        // nothing to do with fixResult
                    });
                    break;
            }
            // Any command name other than the two handled cases falls through here and still
            // reports success.
            return true;

        }
    }
}
