/*
 * Manages a widget for fixing the primary milliamp output and showing whether it is fixed. On
 * subscription it sets the SetOutputTo choice to 0. On every device value change it reads
 * 2_PrimaryMaOutputFixed asynchronously and sets the status control of the same name to "True" or
 * "False". Before the widget closes it asks the trim helper to unfix the output, and the
 * TrimHelper built in the constructor lives until Dispose releases it.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.DTMOrion;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class FixMilliamp1Mediator : WidgetMediatorBase
    {
        /// <summary>
        /// Built from the same controller that is passed to the base class, and released in
        /// Dispose.
        /// </summary>
        private TrimHelper _TrimHelper;

        #region  Constructor
        public FixMilliamp1Mediator(string name, IWidgetController controller,
           SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, controller, widgetDefinition, logger)
        {
            this._Log = logger;
            this._TrimHelper = new TrimHelper(controller, this._Log);
        }

        #endregion

        #region Methods
        /// <inheritdoc/>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (this._DeviceWidget is null || this._DeviceWidget.Device is null)
            {
                return;
            }

            //on open to set the drop down to output
            this._DeviceWidget.SetValue("SetOutputTo", 0);
        }

        /// <inheritdoc/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            // Any device value change triggers a fresh read of the fixed flag, rather than using
            // the changed item itself.
            IStatusControl statusControl = this._DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IStatusControl;
            ItemCollection myItems = new ItemCollection();
            myItems.Add(new SOLRELIO.Data.Item("2_PrimaryMaOutputFixed"));

            this._DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext(), myItems, (readResponse) =>
            {
                // The read completes later, so the widget and device are checked again before the
                // status control is updated.
                if (_DeviceWidget is null || _DeviceWidget.Device is null)
                {
                    return;
                }

                if (readResponse is not null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection is not null)
                {
                    var valObj = readResponse.ResultCollection["2_PrimaryMaOutputFixed"].Value;

                    if(valObj is not null)
                    {
                        // A nonzero or true value shows "True", while 0 or false shows "False".
                        bool isOutputFixed = Convert.ToBoolean(valObj);
                        if (!isOutputFixed)
                        {
                            _Log.Debug("FixMilliamp1Mediator :: DeviceValueChanged : Setting the mA Output to " + isOutputFixed);
                            statusControl.SetStatus("False");
                        }
                        else
                        {
                            _Log.Debug("FixMilliamp1Mediator :: DeviceValueChanged : Setting the mA Output to " + isOutputFixed);
                            statusControl.SetStatus("True");
                        }
                    }

                }
            });
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            _Log.Debug("FixMilliamp1Mediator :: BeforeCloseWidget UNFIX ");
            // Passes 0 with an empty callback, so closing neither waits on nor reacts to the
            // outcome.
            this._TrimHelper.FixUnFixPrimaryMA(0, new ResultCallback((bool fixresult) =>
            {
            }));

        }
        #endregion

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // The helper is disposed and the field cleared, so a second Dispose call skips it.
                if(_TrimHelper != null)
                {
                    _TrimHelper.Dispose();
                    _TrimHelper = null;
                }
            }

            base.Dispose(disposable);
        }
    }
}
