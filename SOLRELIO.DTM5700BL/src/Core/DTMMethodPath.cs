namespace SOLRELIO.Core
{
    /// <summary>
    /// Names of the method paths that the 5700 wizard pages add by name (Wizard.AddMethodPath(path.ToString())).
    /// Each name must match a method path of the UI configuration.
    /// </summary>
    public enum DTMMethodPath
    {
        DisableFlow,
        LiquidFlow,
        NetOilFlow,
        GasFlow,
        Process_Abort_Flow,
        CancelFlow,
        MVAbortFlow,
        SMVStartedFlow,
        HeldAtLastValueFlow,
        HeldAtFaultFlow,
        MVCancelFlow
    }
}
