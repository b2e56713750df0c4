namespace SOLRELIO.UI
{
    /// <summary>
    /// Where DTMUIDevice.LaunchUseCase shows a use case.
    /// </summary>
    public enum UseCaseLaunchKind
    {
        /// <summary>
        /// In the DTM's own view (ParameterizeView); a method widget there runs over the view
        /// (MethodOverlayWidget).
        /// </summary>
        View,

        /// <summary>
        /// A wizard (method widget) in its own window (MethodPopupWindow), closed before the launch
        /// returns.
        /// </summary>
        Method,

        /// <summary>
        /// A modal window (DTMPopupWindow), closed before the launch returns.
        /// </summary>
        Dialog,

        /// <summary>
        /// A window that stays open beside the view (DTMPopupWindow, modeless).
        /// </summary>
        Window
    }
}
