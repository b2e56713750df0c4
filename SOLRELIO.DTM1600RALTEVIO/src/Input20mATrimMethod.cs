/*
 * Implements a wizard page that starts a 20 mA input trim by writing Start20mATrim = 1 when the
 * user presses Next. Entering the page clears all queued wizard pages, so the page that follows
 * depends only on the path added later. That path is InputrimCompletedFlow after a successful
 * write or a cancel, and Process_Abort_Flow after a failed write. The write result arrives in an
 * asynchronous callback, which adds the path and invokes the Next callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using NLog;
using System.Windows;
using SOLRELIO.UI;
using SOLRELIO.DTM;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal  class Input20mATrimMethod : MethodPage
    {
        LoadNextCallback _Callback;

        /// <summary>
        ///  Initializes a new instance of the <see cref="Input20mATrimMethod"/> class.
        /// </summary>
        /// <param name="logger">Logger associated with this instance.</param>
        public Input20mATrimMethod(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called when user clicks on the cancel button.
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {           
            // Cancel sends nothing to the device. It flags the abort and routes straight to the
            // same completed path a successful trim uses.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("InputrimCompletedFlow");
            callback.Invoke();
        }

        /// <summary>
        /// Handles entering the method page.
        /// </summary>
      
        public override void Enter()
        {
       
            base.Enter();
            // Clears every page queued after this one, so navigation depends entirely on the path
            // that OnNext or OnCancel adds.
            Wizard.RemoveAllPages();
        }

        /// <summary>
        /// Handles navigation commands sent to this page. Primarily used for Next navigation.
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            base.OnNext(callback);
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                return;
            }
            // A missing bindable collection or AsyncIO only logs and returns; the callback is not
            // invoked here.
            if (((WidgetController)Controller).BindableItemCollection == null)
            {
                _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                return;
            }
            ItemValueCollection items = new ItemValueCollection() { new ItemValue("Start20mATrim",1) };
            if (Controller.AsyncIO == null)
            {
                _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, items, (writeResponse) => 
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("Input20mATrimMethod :: OnNext : Verification value is Null");
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("Input20mATrimMethod :: OnNext : WriteResponse value is Null");
                    return;
                }
                if (StatusCode.IsGood(writeResponse.Status))
                {
                    Wizard.AddMethodPath("InputrimCompletedFlow");
                    callback.Invoke();
                }
                else
                {
                    // The parent window is brought to the foreground only when the status is an
                    // error and HandleErrorWarningMessages returns true. A status that is neither
                    // good nor an error skips that step but still aborts.
                    if (StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                    }
                    // Pages are cleared again before the abort path is added, so
                    // Process_Abort_Flow is the only path that follows.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();                
                }
            });           
        }
    }
}
