/*
 * Wizard page that validates and writes the edits made on it. OnNext stops on hot items that fail
 * their input mask. It writes dirty hot items and advances only after the write completes, or
 * advances at once when nothing changed. ReEnter refreshes AddedDampingOnPrimaryMaOutput from the
 * device. Cancel swaps the current path for CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using System;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    internal class PrimaryMAOPage : MethodPage
    {
        public PrimaryMAOPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.NextFinish);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            // Invalid input keeps the user on this page: a warning dialog appears, the parent
            // window is brought forward, NextFinish is restored and the callback is not invoked.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.NextFinish);
                return;
            }

            // The Back state is set before the write. On success it is replaced by Next; on
            // failure the abort path takes over.
            Wizard.SetButtonState(MethodPageButtonState.Back);
            // Only dirty edits are written; a clean page skips the device round trip.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(ExecutionMode.NoEdge, (writeCompleted) =>
                    {
                        // A missing device or null response returns without invoking the callback.
                        if (Controller == null || Controller.Device == null || writeCompleted == null)
                            return;
                        // Any status other than good takes the abort branch below, not only an
                        // error status.
                        if (StatusCode.IsGood(writeCompleted.Status))
                        {
                            _Log.Debug("PrimaryMAOPage :: maOutput1Page : Write is sucessfull");
                            Wizard.SetButtonState(MethodPageButtonState.Next);
                            Controller.ClearAllHotItems();
                            callback();
                        }
                        else
                        {
                            _Log.Debug("PrimaryMAOPage :: maOutput1Page : Write is failed");
                            if (Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                                }
                            }

                            // The callback sits inside this check, so it continues into
                            // Process_Abort_Flow only when Wizard is set.
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();
                            }
                        }
                    });
            }
            else
            {
                // With nothing to write, the callback runs first and Next is set afterwards.
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next);
            }
        }

        public override void ReEnter()
        {
            // The guard comes before base.ReEnter, so without a device the base handling is
            // skipped too.
            if (Controller == null || Controller.Device == null)
                return;

            base.ReEnter();
            _Log.Debug("PrimaryMAOPage :: maOutput1Page : ReEnter");
            Wizard.SetButtonState(MethodPageButtonState.NextFinish);

            var itemCollection = new ItemCollection();
            // Only the added damping item is refreshed; other values on the page keep what they
            // hold.
            itemCollection.Add(new Item("AddedDampingOnPrimaryMaOutput"));

            Controller.RefreshAsync(itemCollection, 0);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
