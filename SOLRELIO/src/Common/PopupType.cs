namespace SOLRELIO.Common
{
    /// <summary>
    /// How a use case launched through the device is shown. Every name here is passed by some
    /// caller of LaunchUseCase.
    /// </summary>
    public enum PopupType
    {
        None,
        Normal,
        Modal,
        Modeless,
        NonModal,
        Popup,
        Dialog,
        DesktopDialog,
        Widget,
        Method,
        Content,
        Main,
        Menu,
        SubMenu,
        WindowsForm,
        LoadingScreen,
        OnTop,
        Visible,
        SameThread,
        Switch,
        Soft,
        Hard,
        Block,
        OrionCommon,
        AssociatedPopUp,
        MdvReadDialog,
        PercentFillDeliveredWidgetSet,
        MODAL,
        DIALOG,
        MODALPOPUP,
        TABULARPOPUP
    }
}
