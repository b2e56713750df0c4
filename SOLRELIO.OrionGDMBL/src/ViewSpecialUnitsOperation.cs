
/*
 * Runs the special-units screen for a device: it pauses the current widget, launches the
 * "SpecialUnitsWidgetSet" use case as a switch popup, then resumes the widget.
 */
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionGDMBL
{
    class ViewSpecialUnitsOperation : OperationBase
    {
        public ViewSpecialUnitsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }       

        #region IOperation Members

        public bool Execute()
        {
            // Checked before the widget is touched, so a null device leaves the current widget
            // active.
            if (Device == null)
            {
                _Log.Error("ViewSpecialUnitsOperation :: Execute : Device is Null");
                return false;
            }

            // делаем неактивным текущий виджет (в нем блокируется таймер контрола нажатий кнопок, который мешал бы работать спец юнитам)
            if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
                _DeviceWidget.Widget.DeactivateWidget();
            }

               
            Device.LaunchUseCase("SpecialUnitsWidgetSet", PopupType.Switch);

            // Without a widget the use case still launches, but the result is false.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
        #endregion   
      
    }
}
