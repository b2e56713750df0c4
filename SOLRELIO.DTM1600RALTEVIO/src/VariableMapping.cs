using SOLRELIO.Client;
using SOLRELIO.EthernetIP;
namespace SOLRELIO.DTM1600RALTEVIO
{
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;
    using System;

    /// <summary>
    /// This Page describes Variable Mapping an internal Configuration and it doesnt involve any 
    /// Interaction with user.
    /// This inherits MethodPage which represents the UI for taking single input parameter from the user 
    /// along with User's Description and Help documents. 
    /// </summary>
    internal class VariableMapping : MethodPage
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="logger"></param>
        public VariableMapping(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        #endregion

        /// <summary>
        /// Entering Variable Mapping Page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Enabled);
        }

        /// <summary>
        /// Begin_Proxy_configuration_Method_with_Check_no_change.vm
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("VariableMapping :: OnNext : Verification value is Null");
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
            // With no pending edits nothing is written and the wizard moves straight on.
            if (Controller.IsDirty)
            {
                // On a null controller inside the callback it is never called, leaving Next
                // disabled.
                Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted =>
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("VariableMapping :: OnNext : Verification value is Null");
                        return;
                    }

                    // A null response is treated as failure and leads to the abort path.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback();
                    }
                    else
                    {
                        if (writeCompleted != null && Controller != null)
                        {
                            if (StatusCode.IsError(writeCompleted.Status))
                            {
                                bool isHandledWarning = Controller.HandleErrorWarningMessages(writeCompleted);
                                if (isHandledWarning && Controller.ParentWindow != null)
                                {
                                    IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(parentHandle);
                                }
                            }
                        }
                        // Cancel and abort differ: abort clears all pages, while cancel removes
                        // only the current method path.
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback();
            }
        }

        /// <summary>
        /// This method is called when Current Page is taken up again.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            Wizard.SetButtonState(MethodPageButtonState.Enabled);
        }

        /// <summary>
        /// Issuing Cancel flow.
        /// </summary>
        /// <param name="callback"> Calls LoadCancelCallback </param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Issuing Cancel flow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
