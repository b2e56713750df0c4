/*
 * Runs the first step of the 4 mA input trim as a wizard page. Next writes Start4mATrim = 1 to the
 * device asynchronously. The write handler acts only on an error status: it shows the device's
 * error messages, brings the parent window to the front, replaces the queued pages with
 * Process_Abort_Flow and calls the callback saved by OnNext. Cancel flags a custom abort, replaces
 * the queued pages with InputrimCompletedFlow and calls back at once.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class Input4mATrimMethod : MethodPage
    {
        #region Variables

        /// <summary>
        /// Kept because the write handler runs after OnNext has returned and needs the callback to
        /// move the wizard on.
        /// </summary>
        private LoadNextCallback _Callback;

        #endregion

        #region Constructor
        public Input4mATrimMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Functions

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The custom-abort flag is set before the queued pages are cleared and
            // InputrimCompletedFlow is queued, so the callback continues on that path.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("InputrimCompletedFlow");
            callback();
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            base.OnNext(callback);
            _Callback = callback;
            // Each early return below logs and leaves the callback uncalled, so the wizard stays
            // on this page.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Input4mATrimMethod :: OnNext : Verification value is Null");
                return;
            }
            // The controller is cast to WidgetController here, so this check expects that
            // controller type with a bound item collection.
            if (((Controller as WidgetController)).BindableItemCollection == null)
            {
                _Log.Error("Input4mATrimMethod :: OnNext : Verification value is Null");
                return;
            }

            // The write carries one item: Start4mATrim with the value 1.
            SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
            itemValues.Add(new SOLRELIO.Data.ItemValue("Start4mATrim", 1));
            if (Controller.AsyncIO == null)
            {
                _Log.Error("Input4mATrimMethod :: OnNext : Verification value is Null");
                return;
            }
            Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, itemValues,
               delegate(WriteResponse writeResponse)
               {
                   // Checked again because this handler runs later, on the write's completion.
                   if (Controller == null || Controller.Device == null)
                   {
                       _Log.Error("Input4mATrimMethod :: OnNext : Verification value is Null");
                       return;
                   }

                   if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                   {
                       _Log.Error("Input4mATrimMethod :: OnNext : writeResponse value is Null");
                       return;
                   }

                   // Only an error status is handled. On any other status this handler does not
                   // call the saved callback.
                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       // The window is raised only when HandleErrorWarningMessages returns true
                       // and a parent window exists.
                       if (Controller.HandleErrorWarningMessages(writeResponse) &&
                           Controller.ParentWindow != null)
                       {
                           IntPtr handle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                           SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(handle);
                       }
                       // Clears every queued page and queues Process_Abort_Flow before calling
                       // back.
                       Wizard.RemoveAllPages();
                       Wizard.AddMethodPath("Process_Abort_Flow");
                       _Callback();
                   }
               });
        }
        #endregion
    }
}
