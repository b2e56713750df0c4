/*
 * Drives the progress page of a flow calibration gas method. The first subscription starts a
 * fifteen-minute timer. When the timer expires or the page closes, the elapsed flag is set and the
 * timer is stopped and disposed. Each subscription response is checked for
 * FlowCalibrationGasStatus, and a true status puts the method page's buttons into the Running
 * state.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    public class CalGasProgressPageMediator : WidgetMediatorBase
    {
        #region Private Fields

        /// <summary>
        /// The controller is kept so that its Widget can be cast to MethodWidget when the button
        /// state is set.
        /// </summary>
        private IWidgetController _Controller;
        private Timer _Timer;
        bool _IsTimerStarted;
        bool _IsTimerElapsed;

        #endregion Private Fields

        #region Public Constructors

        public CalGasProgressPageMediator(string name, IWidgetController controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, controller, widgetDefinition, logger)
        {
            _Log = logger;
            _Controller = controller;
            _Timer = new Timer();
            // 900000 ms is 15 × 60 × 1000, which is fifteen minutes.
            _Timer.Interval = 900000; //15 minutes
            _Timer.Enabled = false;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler does not
            // run on the UI thread.
            _Timer.Elapsed += new ElapsedEventHandler(_Timer_Elapsed);
            _IsTimerStarted = false;
            _IsTimerElapsed = false;
        }

        #endregion Public Constructors

        #region Private Methods

        private void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _IsTimerElapsed = true;
            _Timer.Stop();
            _Timer.Dispose();
        }

        #endregion Private Methods

        #region Public Methods

        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // AfterSubscribe can be called many times. The flag makes only the first call start
            // the timer.
            if (!_IsTimerStarted)
            {
                _IsTimerStarted = true;
                _Timer.Start();
            }

            if (eventArgs.Response != null && eventArgs.Response.ResultCollection != null)
            {
                var resultCollection = eventArgs.Response.ResultCollection;

                if (resultCollection != null && resultCollection.Contains("FlowCalibrationGasStatus") && resultCollection["FlowCalibrationGasStatus"].Value != null)
                {
                    _Log.Debug("FlowCalibrationGasStatus : Value = " + resultCollection["FlowCalibrationGasStatus"].Value);
                    // Convert.ToBoolean treats any nonzero number as true. The cast below requires
                    // the controller's widget to be a MethodWidget; any other type throws
                    // InvalidCastException.
                    if (Convert.ToBoolean(resultCollection["FlowCalibrationGasStatus"].Value))
                    {
                        ((MethodWidget)_Controller.Widget).SetButtonState(MethodPageButtonState.Running);
                    }
                }
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Repeats what the timer handler does, so closing the page before fifteen minutes also
            // ends the timer.
            _IsTimerElapsed = true;
            _Timer.Stop();
            _Timer.Dispose();
        }


        #endregion Public Methods
    }
}
