using SOLRELIO.Common;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The rule DTMUIDevice.LaunchUseCase follows: while the frame allows the DTM's private dialogs
    /// (application data PrivateDialogEnabled), each use case opens in a window of its own: a wizard
    /// (MethodWidgetDefinition) as a method, a Modeless or NonModal one modeless, the others modal.
    /// While the frame does not allow them, every use case is shown in the view.
    /// </summary>
    public static class UseCaseLaunch
    {
        public static UseCaseLaunchKind GetLaunchKind(WidgetDefinition definition, PopupType popupType, bool privateDialogEnabled)
        {
            if (!privateDialogEnabled)
            {
                return UseCaseLaunchKind.View;
            }
            if (definition is MethodWidgetDefinition)
            {
                return UseCaseLaunchKind.Method;
            }
            return popupType == PopupType.Modeless || popupType == PopupType.NonModal ? UseCaseLaunchKind.Window : UseCaseLaunchKind.Dialog;
        }
    }
}
