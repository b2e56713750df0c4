using SOLRELIO.Common;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The rule DTMUIDevice.LaunchUseCase follows: the popup type the screens pass picks the view, a
    /// modal or a modeless window; a wizard (MethodWidgetDefinition) always runs as a method, in its
    /// window or over the view. Windows are the DTM's private dialogs: while the frame does not allow
    /// them (application data PrivateDialogEnabled), every use case is shown in the view.
    /// </summary>
    public static class UseCaseLaunch
    {
        public static UseCaseLaunchKind GetLaunchKind(WidgetDefinition definition, PopupType popupType, bool privateDialogEnabled)
        {
            UseCaseLaunchKind kind = GetLaunchKind(popupType);
            if (!privateDialogEnabled)
            {
                return UseCaseLaunchKind.View;
            }
            if (definition is MethodWidgetDefinition)
            {
                return kind == UseCaseLaunchKind.View ? UseCaseLaunchKind.View : UseCaseLaunchKind.Method;
            }
            return kind == UseCaseLaunchKind.Method ? UseCaseLaunchKind.Dialog : kind;
        }

        private static UseCaseLaunchKind GetLaunchKind(PopupType popupType)
        {
            switch (popupType)
            {
                case PopupType.None:
                case PopupType.Normal:
                case PopupType.Content:
                case PopupType.Widget:
                case PopupType.Main:
                case PopupType.Switch:
                case PopupType.Visible:
                case PopupType.SameThread:
                case PopupType.Soft:
                    return UseCaseLaunchKind.View;
                case PopupType.Method:
                    return UseCaseLaunchKind.Method;
                case PopupType.Modeless:
                case PopupType.NonModal:
                    return UseCaseLaunchKind.Window;
                default:
                    return UseCaseLaunchKind.Dialog;
            }
        }
    }
}
