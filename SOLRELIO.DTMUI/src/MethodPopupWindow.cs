using System;
using SOLRELIO.Controls;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A window of the DTM running one method (wizard) modally: LaunchMethodWidget returns when the
    /// user has finished the method (the window has no close button: a method ends through its own
    /// Finish).
    /// </summary>
    public class MethodPopupWindow : WindowWithOutClose
    {
        private readonly IDevice _Device;
        private MethodWidget _MethodWidget;

        public MethodPopupWindow(IDevice device)
        {
            _Device = device;
            DTMUIDevice uiDevice = device as DTMUIDevice;
            Container = uiDevice != null ? uiDevice.Container : null;
        }

        /// <summary>
        /// False when the UI configuration has no such method.
        /// </summary>
        public bool LaunchMethodWidget(string methodName)
        {
            ILogger logger = _Device != null ? _Device.Logger : null;
            _MethodWidget = MethodOverlayWidget.CreateMethodWidget(_Device, Container, methodName, logger);
            if (_MethodWidget == null)
            {
                return false;
            }
            _MethodWidget.FinishMethodClicked += MethodFinished;
            _MethodWidget.RequestCloseWidget += MethodRequestClose;
            Content = _MethodWidget;
            _MethodWidget.ChooseOrLoadMethodPath(result => { });
            _MethodWidget.ActivateWidget();
            ShowDialog();
            return true;
        }

        private void MethodFinished(object sender, IMethodPage currentPage)
        {
            Close();
        }

        private void MethodRequestClose(object source, EventArgs eventArgs)
        {
            Close();
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable && _MethodWidget != null)
            {
                _MethodWidget.FinishMethodClicked -= MethodFinished;
                _MethodWidget.RequestCloseWidget -= MethodRequestClose;
                Content = null;
                _MethodWidget.WidgetClosing();
                _MethodWidget.Close();
                _MethodWidget.Dispose();
                _MethodWidget = null;
            }
            base.Dispose(isDisposable);
        }
    }
}
