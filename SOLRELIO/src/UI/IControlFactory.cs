/*
 * Makes a widget from a definition inside its DPI container, device and container control, makes a
 * control owned by a widget controller, and reports a tab order.
 */
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Builds widgets and controls from their definitions.
    /// </summary>
    public interface IControlFactory
    {
        int GetTabOrder();

        IWidget CreateWidget(IDPIContainer solrelioContainer, IDevice context, IContainerControl solrelioContainerControl, ControlDefinition controlDefinition);

        IControl CreateControl(IWidgetController widget, IContainerControl solrelioContainer, ControlDefinition controlDefinition);
    }
}
